/*
 * An immutable snapshot of a relationship mapping, built by MappedRelationshipModel.ToReadOnly
 * from the editable model. It holds the mapped entity ID, entity type, use type, type condition
 * and parent relationship ID. It also holds three child lists: inbound properties, nested
 * relationships that form a tree, and keys. Every member is get-only and is set once in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    public sealed class MappedRelationship:IInboundMappings
    {
        #region Properties

        public Guid MappedEntityID { get; }

        public string EntityType { get; }

        public string TypeCondition { get; }

        public string EntityUseType { get; }

        public Guid? ParentRelationshipID { get; }

        public InboundPropertyCollection InboundProperties { get; }

        public RelationshipCollection InboundRelationships { get; }

        public ReadOnlyCollection<MappedRelationshipKey> Keys { get; }

        public bool HasProperties
        {
            get
            {
                return InboundProperties != null && InboundProperties.Any();
            }
        }

        public bool HasInboundRelationships
        {
            get
            {
                return InboundRelationships != null && InboundRelationships.Any();
            }
        }

        #endregion

        #region Constructors

        public MappedRelationship(Guid mappedEntityId, string entityType, string entityUseType, string typeCondition,
            Guid? parentRelationshipId,
            IList<MappedInboundProp> inboundProperties,
            IList<MappedRelationship> relationships, 
            IList<MappedRelationshipKey> keys)
        {
            MappedEntityID = mappedEntityId;
            EntityType = entityType;
            EntityUseType = entityUseType;
            TypeCondition = typeCondition;
            ParentRelationshipID = parentRelationshipId;
            // ReadOnlyCollection reads through to the list it wraps rather than copying it, so a
            // keys list passed in must not change afterwards. ToReadOnly passes freshly built
            // lists that nothing else holds.
            InboundProperties = new InboundPropertyCollection(inboundProperties);
            InboundRelationships = new RelationshipCollection(relationships);
            Keys = new ReadOnlyCollection<MappedRelationshipKey>(keys);
        }
        #endregion
    }
}
