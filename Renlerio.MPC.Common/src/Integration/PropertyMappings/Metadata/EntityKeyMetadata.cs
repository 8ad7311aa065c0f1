using JetBrains.Annotations;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Metadata {
	/// <summary>
	/// Defines relationship between parent and child (target) entity keys in terms of source (parent) fields and target (child) fields.
	/// </summary>
	public class EntityKeyMetadata {

		/// <summary>
		/// <inheritdoc cref="EntityKeyMetadata"/>
		/// </summary>
		/// <param name="sourceField">Source (or parent) entity key field name.</param>
		/// <param name="targetField">Target (or child) entity key field name.</param>
		public EntityKeyMetadata(string sourceField, string targetField, RelationshipType relationshipType = RelationshipType.None) {
			// Name is not set by this constructor and stays null until it is assigned.
			this.SourceField = sourceField;
			// SourceField may hold several field names or a predicate formula, while TargetField
			// holds field names only.
			this.TargetField = targetField;
			// RelationshipType defaults to None when the relationship is a plain key match.
			this.RelationshipType = relationshipType;
		}

		/// <summary>
		/// The host key name or unique identifier for the key.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Source (or parent) entity key field name(s), or predicate formula.
		/// </summary>
		[NotNull]
		public string SourceField { get; }

		/// <summary>
		/// Target (or child) entity key field name(s).
		/// </summary>
		[NotNull]
		public string TargetField { get; }

		/// <summary>
		/// For complex relationships where the parent and child relationship is defined by an operator condition (e.g. parent[@fieldName] = child[@fieldName])
		/// </summary>
		[NotNull]
		public RelationshipType RelationshipType { get; }
	}
}
