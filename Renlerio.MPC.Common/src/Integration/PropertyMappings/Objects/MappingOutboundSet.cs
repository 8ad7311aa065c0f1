/*
 * Outbound mapping set for one entity. It holds mapped entity models and reference entity models
 * in binding lists that report changes, written to XML as Entity and ReferenceEntity items.
 * OnReferenceObjectAdded stamps each added child with this set's data. AddNewReference builds a
 * reference entity under the set's integration type and adds it to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    [System.Diagnostics.DebuggerDisplay("EntityType: {EntityType} ObjectType: {GetType()} ")]
    public class MappingOutboundSet : MappingSetBase, IReferenceEntitySet
    {
        [XmlArrayItem("Entity")]
        public RemoveNotifyBindingList<MappedEntityModel> Entities { get; }

        [XmlArrayItem("ReferenceEntity")]
        public RemoveNotifyBindingList<MappedReferenceEntityModel> ReferenceEntities { get; }

        [XmlIgnore]
        public bool HasEntities => Entities != null && Entities.Count > 0;

        [XmlIgnore]
        public bool HasReferenceEntities => ReferenceEntities != null && ReferenceEntities.Count > 0;

        public MappingOutboundSet(Guid mappedEntityId, string integrationType, string entityType, string entityUseType, MappingKind mappingKind, List<MappedEntityModel> entities = null, List<MappedReferenceEntityModel> referenceEntities = null) : base(
            mappedEntityId,
            integrationType, entityType, entityUseType,
            mappingKind)
        {
            // Caller lists are copied into new binding lists, and both constructors subscribe the
            // two lists only after creating them.
            Entities = entities != null ? new RemoveNotifyBindingList<MappedEntityModel>(entities) : new RemoveNotifyBindingList<MappedEntityModel>();
            ReferenceEntities = referenceEntities != null ? new RemoveNotifyBindingList<MappedReferenceEntityModel>(referenceEntities) : new RemoveNotifyBindingList<MappedReferenceEntityModel>();
            SubscribeChangedEvents( Entities, ReferenceEntities);
        }

        public MappingOutboundSet()
        {
            Entities = new RemoveNotifyBindingList<MappedEntityModel>();
            ReferenceEntities = new RemoveNotifyBindingList<MappedReferenceEntityModel>();
            SubscribeChangedEvents(Entities, ReferenceEntities);
        }

        protected override void OnReferenceObjectAdded(MappingsModelBase mappingModel)
        {
            base.OnReferenceObjectAdded(mappingModel);
            if (mappingModel == null)
                return;
            // Unlike the inbound set, no check is made on the entity id. Entities always take this
            // set's EntityType, and reference entities always take its MappedEntityID, even when
            // that is Guid.Empty.
            if (mappingModel is MappedEntityModel)
            {
                MappedEntityModel m = (MappedEntityModel)mappingModel;
                m.Type = EntityType;
            }
            else if (mappingModel is MappedReferenceEntityModel)
            {
                MappedReferenceEntityModel r = (MappedReferenceEntityModel)mappingModel;
                r.ParentEntityID = MappedEntityID;
            }
        }

        public MappedReferenceEntityModel AddNewReference(string type, MappingKind mappingKind, IList<MappedRelationshipKeyModel> keys, string useType = null)
        {
            // The reference starts with Guid.Empty as its id and this set's IntegrationType; keys
            // are copied with ToList, so the caller's list stays separate.
            MappedReferenceEntityModel m = new MappedReferenceEntityModel(Guid.Empty, IntegrationType, type, useType, null, mappingKind, null, null, keys.ToList());
            ReferenceEntities.Add(m);
            return m;
        }
    }

}
