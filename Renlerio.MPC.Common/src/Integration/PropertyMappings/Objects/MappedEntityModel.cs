/*
 * A mapped entity model that builds a display name, converts to a read-only MappedEntity filtered
 * by series and environment, and prepares each outbound property added to it. Each added property
 * gets this entity's id, and its data type becomes String when none is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    [Serializable]
    public sealed class MappedEntityModel : MappedEntityModelBase
    {
        [XmlIgnore]
        public override string DisplayName => $"{Parent?.DisplayName} Entity: {EntityTypeDescriptor}";

        /// <summary>
        /// With IdAttr "QuoteNumber" and Type "Quote" this gives "QuoteNumber - Quote", and a null
        /// or empty IdAttr gives just "Quote".
        /// </summary>
        [XmlIgnore]
        public string EntityTypeDescriptor => string.IsNullOrEmpty(IdAttr) ? Type : IdAttr + " - " + Type;

        public MappedEntityModel(Guid mappedEntityId, string integrationType, string type, string usageType, string idAttr, MappingKind mappingKind, IList<MappedOutboundPropModel> mappings) : base(mappedEntityId, integrationType, type, usageType, idAttr, mappingKind, mappings)
        {
        }

        public MappedEntityModel(Guid? mappedEntityId = null, IList<MappedOutboundPropModel> mappings = null) : base(mappedEntityId, mappings)
        {
        }

        public MappedEntityModel()
        {
        }

        public MappedEntity ToReadOnly(string seriesIdFilter = null)
        {
            var envName = ExpSettings.Site?.EnvironmentName;
            // Null mappings and those failing either filter are skipped, and the environment name
            // is null when no site is set. A null Mappings list yields an empty array.
            var attrs = Mappings?.Where(attr => attr != null && checkFilter(attr.SeriesID, seriesIdFilter) && checkFilter(attr.Env, envName)).Select(attr=> attr.ToReadOnly()).ToArray() ?? new MappedOutboundProp[0];
            // The result is tagged with the MappingKind this model holds.
            return new MappedEntity(IntegrationType, Type, UseType, IdAttr, attrs, MappingKind);
        }

        protected override void OnReferenceObjectAdded(MappingsModelBase mappingModel)
        {
            base.OnReferenceObjectAdded(mappingModel);
            if (mappingModel is MappedOutboundPropModel propModel)
            {
                propModel.MappedEntityID = MappedEntityID;
                if (propModel.TargetDataType == MappedDataType.None)
                    propModel.TargetDataType = MappedDataType.String;
            }
        }
    }
}
