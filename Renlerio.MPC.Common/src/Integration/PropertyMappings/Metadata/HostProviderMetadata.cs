/*
 * Plain metadata types describe what a host provider exposes. AttributeMetadata is an immutable
 * description of one field, set only through its constructor. EntityMetadata names an entity type
 * and holds its key relationships and nested related entities. Some of its descriptive settings
 * can be changed after construction.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using JetBrains.Annotations;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Metadata
{

    public class AttributeMetadata
    {

        [NotNull]
        public string Name { get; }

        public string Description { get; }

        [CanBeNull]
        public string DisplayName { get; }

        [CanBeNull]
        public string SimpleTypeName { get; }

        [CanBeNull]
        public string RefEntityName { get; }

        [CanBeNull]
        public string RefEntitySetName { get; }

        [NotNull]
        public string TypeName { get; }

        [CanBeNull]
        public string AttributeOf { get; }

        /// <summary>
        /// Zero when the constructor is given no length.
        /// </summary>
        public int Length { get; }


        public AttributeMetadata([NotNull] string name,
            string description,
            string displayName,
            [CanBeNull] string simpleTypeName,
            [NotNull] string typeName,
            [CanBeNull] string attributeOf = null,
            int length = 0,
            string refEntityName = null,
            string refEntitySetName = null
        )
        {
            Name = name;
            Description = description;
            DisplayName = displayName;
            SimpleTypeName = simpleTypeName;
            TypeName = typeName;
            AttributeOf = attributeOf;
            Length = length;
            RefEntityName = refEntityName;
            RefEntitySetName = refEntitySetName;
        }


    }


    public class EntityMetadata
    {

        [CanBeNull]
        public string DisplayName { get; set; }

        /// <summary>
        /// Host Type or Unique Identifier of the entity.
        /// </summary>
        [NotNull]
        public string EntityType { get; }

        [CanBeNull]
        public string TypeCondition { get; set; }

        public MappingKind MappingKind { get; set; }

        [CanBeNull]
        public string UsageType { get; set; }

        [NotNull]
        public List<EntityKeyMetadata> Keys { get; }

        [NotNull]
        public List<EntityMetadata> RelatedEntities { get; }

        public EntityMetadata([NotNull] string entityType, [CanBeNull] IList<EntityKeyMetadata> keys = null, [CanBeNull] IList<EntityMetadata> relatedEntities = null)
        {
            EntityType = entityType;
            // The given lists are copied, so later changes to the caller's lists do not affect
            // this entity. Without a list, an empty one is created, so Keys and RelatedEntities
            // are never null.
            Keys = keys != null ? new List<EntityKeyMetadata>(keys) : new List<EntityKeyMetadata>();
            RelatedEntities = relatedEntities != null ? new List<EntityMetadata>(relatedEntities) : new List<EntityMetadata>();
        }

        /// <summary>
        /// Chains to the main constructor with no keys or related entities, then sets the display
        /// name.
        /// </summary>
        public EntityMetadata([CanBeNull] string displayName, [NotNull] string entityType) : this(entityType)
        {
            DisplayName = displayName;
        }
    }

}
