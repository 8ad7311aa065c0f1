/*
 * Shared base for inbound and outbound mapping sets. It holds the entity id together with the
 * integration, entity and use-type names that identify a set, and builds the set's display names
 * from them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    public abstract class MappingSetBase : MappingsModelBase
    {
        [XmlIgnore]
        public Guid MappedEntityID { get; set; }

        [XmlAttribute]
        public string IntegrationType { get; set; }

        [XmlAttribute]
        public string EntityType { get; set; }

        [XmlAttribute]
        public string EntityUseType { get; set; }

        [XmlAttribute]
        public MappingKind MappingKind { get; set; }

        public MappingSetBase(Guid mappedEntityId, string integrationType, string entityType, string entityUseType, MappingKind mappingKind)
        {
            MappedEntityID = mappedEntityId;
            IntegrationType = integrationType;
            EntityType = entityType;
            EntityUseType = entityUseType;
            MappingKind = mappingKind;
        }

        public MappingSetBase()
        {
            
        }

        public override string DisplayName
        {
            get
            {
                // EntityType "Order" with EntityUseType "Sales" gives "Order (Sales)". A null
                // EntityType gives " (Sales)", and a null use type leaves just "Order", while an
                // empty one still adds " ()".
                string displayName = EntityType ?? "";
                if (EntityUseType != null)
                    displayName += $" ({EntityUseType})";
                return displayName;
            }
        }

        /// <summary>
        /// Example: IntegrationType "Sync" gives "Integration: Sync Entity: Order (Sales)".
        /// </summary>
        public string DisplayNameVerbose => $"Integration: {IntegrationType} Entity: {DisplayName}";

    }
}
