using System;
using Renlerio.MPC.Common.Integration.MSNav;

namespace Renlerio.MSNav.Core.Sdk.EntityModel
{
	/// <summary>
	/// Represents a single entity. This class is an abstraction over Nav entities in the underlying C/AL business code.
	/// </summary>
	public class MSNavEntity : MarshalByRefObject
	{
		private readonly MSNavEntityType _entityType;

		/// <summary>
		/// Initializes a new instance of <see cref="MSNavEntity"/>.
		/// </summary>
		/// <param name="entityType">The entity type.</param>
		public MSNavEntity(MSNavEntityType entityType = MSNavEntityType.Unknown)
		{
			_entityType = entityType;
			// The collection starts empty, so Properties is never null unless a caller replaces
			// it.
			Properties = new MSNavPropertyCollection();
		}

		/// <summary>
		/// Gets the type of the entity.
		/// </summary>
		/// <value>The type of the entity.</value>
		public MSNavEntityType EntityType
		{
			get { return _entityType; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is a header instance.
		/// </summary>
		/// <remarks>This value is always False (for a detail entity).</remarks>
		/// <value>
		/// 	<c>true</c> if this instance is header; otherwise, <c>false</c>.
		/// </value>
		public virtual bool IsParent
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets the key of the underlying Nav entity.
		/// </summary>
		/// <value>The key of the underlying Nav entity.</value>
		public string Key { get; set; }

		/// <summary>
		/// Gets or sets the properties of the Nav entity.
		/// </summary>
		/// <value>The properties of the Nav entity.</value>
		public MSNavPropertyCollection Properties { get; set; }
	}
}
