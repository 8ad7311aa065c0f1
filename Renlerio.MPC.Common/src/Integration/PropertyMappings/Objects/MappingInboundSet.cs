/*
 * Inbound mapping set for one entity. It holds inbound property models and relationship models in
 * binding lists that report changes, written to XML as InboundProperty and Relationship items.
 * OnReferenceObjectAdded stamps added children with this set's entity id, and ReparentChildren
 * points each child's Parent back at the set. AddNewRelationship builds a relationship and puts it
 * straight into the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using Renlerio.Core.Utility;
using static Renlerio.Common.Utility.GuidExt;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    [DebuggerDisplay("EntityType: {EntityType} ObjectType: {GetType()}")]
    public class MappingInboundSet : MappingSetBase, IInboundPropSet, IRelationshipSet
    {
        [XmlArrayItem("InboundProperty")]
        public RemoveNotifyBindingList<MappedInboundPropModel> Properties { get; }

        [XmlArrayItem("Relationship")]
        public RemoveNotifyBindingList<MappedRelationshipModel> Relationships { get; }

        [XmlIgnore]
        public bool HasProperties => Properties != null && Properties.Count > 0;

        [XmlIgnore]
        public bool HasRelationships => Relationships != null && Relationships.Count > 0;

        public MappingInboundSet(Guid mappedEntityId, string integrationType, string entityType, string entityUsageType, MappingKind mappingKind = MappingKind.Header, List<MappedInboundPropModel> props = null, List<MappedRelationshipModel> relationships = null) : base(
            mappedEntityId,
            integrationType, entityType, entityUsageType,
            mappingKind)
        {
            // Caller lists are copied into new binding lists, and both constructors subscribe the
            // two lists only after creating them.
            Properties = props != null ? new RemoveNotifyBindingList<MappedInboundPropModel>(props) : new RemoveNotifyBindingList<MappedInboundPropModel>();
            Relationships = relationships != null ? new RemoveNotifyBindingList<MappedRelationshipModel>(relationships) : new RemoveNotifyBindingList<MappedRelationshipModel>();
            SubscribeChangedEvents(Properties, Relationships);
        }

        public MappingInboundSet()
        {
            Properties = new RemoveNotifyBindingList<MappedInboundPropModel>();
            Relationships = new RemoveNotifyBindingList<MappedRelationshipModel>();
            SubscribeChangedEvents(Properties, Relationships);
        }

        protected override void OnReferenceObjectAdded(MappingsModelBase mappingModel)
        {
            base.OnReferenceObjectAdded(mappingModel);
            // The base handler runs before the null check, so it also receives null.
            if (mappingModel == null)
                return;
            // Children are stamped only when IsEmpty() is false for this set's MappedEntityID;
            // otherwise they keep their own ids. An inbound property with a blank PropID also
            // takes its AttributeName, with "@" stripped by the PropID setter.
            if (mappingModel is MappedInboundPropModel && !MappedEntityID.IsEmpty())
            {
                MappedInboundPropModel m = (MappedInboundPropModel)mappingModel;
                m.MappedEntityID = MappedEntityID;
                if (string.IsNullOrWhiteSpace(m.PropID) && !string.IsNullOrWhiteSpace(m.AttributeName))
                {
                    m.PropID = m.AttributeName;
                }
            }
            else if (mappingModel is MappedRelationshipModel && !MappedEntityID.IsEmpty())
            {
                MappedRelationshipModel r = (MappedRelationshipModel)mappingModel;
                r.ParentEntityID = MappedEntityID;
            }
        }

        public MappedRelationshipModel AddNewRelationship(string entityType, string entityUseType, MappingKind mappingKind, IList<MappedRelationshipKeyModel> keys, string typeCondition = null)
        {
            // The relationship gets Guid.Empty as its own id and this set's MappedEntityID. Its
            // keys are copied into a new list, so later changes to the caller's list do not reach
            // it.
            MappedRelationshipModel m = new MappedRelationshipModel(Guid.Empty, entityType, entityUseType,typeCondition, MappedEntityID, mappingKind, null, null, keys.ToList());
            Relationships.Add(m);
            return m;
        }

        /// <summary>
        /// An inbound property's DisplayName is built from Parent.DisplayName, so this is what
        /// makes those names reflect this set.
        /// </summary>
        internal void ReparentChildren()
        {
            if (HasProperties)
            {
                foreach (MappedInboundPropModel p in Properties)
                {
                    p.Parent = this;
                }

            }

            if (HasRelationships)
            {
                foreach (MappedRelationshipModel r in Relationships)
                {
                    r.Parent = this;
                }
            }
        }
    }
}
