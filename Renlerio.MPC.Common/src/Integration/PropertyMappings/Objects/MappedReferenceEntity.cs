/*
 * Reference entity that adds nested child entities and relationship keys to the MappedEntity data,
 * so a mapping tree can be walked to any depth through ReferenceEntities.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
	/// <summary>
	/// Represents a reference entity
	/// </summary>
    public sealed class MappedReferenceEntity : MappedEntity
	{
		public EntityMappingCollection<MappedReferenceEntity> ReferenceEntities { get; }
		public ReadOnlyCollection<MappedRelationshipKey> Keys { get; }

		public MappedReferenceEntity(string integrationType, string type, string useType, string idAttr, MappingKind mappingKind, IList<MappedOutboundProp> mappings, IList<MappedReferenceEntity> references, IList<MappedRelationshipKey> keys) : base(integrationType, type, useType, idAttr, mappings, mappingKind)
		{
			ReferenceEntities = new EntityMappingCollection<MappedReferenceEntity>(references);
			// ReadOnlyCollection wraps the given list instead of copying it, so later changes the
			// caller makes to that list stay visible here; a null list throws.
			Keys = new ReadOnlyCollection<MappedRelationshipKey>(keys);
		}
	}
}
