/*
 * Describes one configurable entity: its integration type and name, the names of its key fields,
 * flags for negative pricing and zero or negative quantities, and an optional detail entity. These
 * are all mapped to XML attributes or a child element. The typed DetailEntity property is the one
 * that is serialized, while the interface-typed Detail wraps it for callers. Clone and UpdateFrom
 * give the detail entity its own instance, so the copy and the original never share it.
 */
namespace Renlerio.MPC.Common.Integration.ConfigurableEntities
{
    using System;
    using System.Xml.Serialization;

    public class ConfigurableEntity : IConfigurableEntity
    {
        [XmlAttribute("integrationType")]
        public string IntegrationType { get; set; }

        [XmlAttribute("entityName")]
        public string EntityName { get; set; }

        /// <summary>
        /// Not serialized and computed on each read. It is true only when a detail entity exists
        /// and its EntityName is not blank, so a detailEntity element with an empty entityName
        /// still reports no detail support.
        /// </summary>
        [XmlIgnore]
        public bool SupportsDetails => !string.IsNullOrWhiteSpace(Detail?.EntityName);

        [XmlAttribute("isEnabled")]
        public bool IsEnabled { get; set; }

        [XmlAttribute("identifierFieldName")]
        public string IdentifierFieldName { get; set; }

        [XmlAttribute("primaryFieldName")]
        public string PrimaryFieldName { get; set; }

        [XmlAttribute("accountFieldName")]
        public string AccountFieldName { get; set; }

        [XmlAttribute("contactFieldName")]
        public string ContactFieldName { get; set; }

        [XmlAttribute("recordNumberFieldName")]
        public string RecordNumberFieldName { get; set; }

        [XmlAttribute("pricelistFieldName")]
        public string PriceListFieldName { get; set; }

        [XmlAttribute("supportsNegativePricing")]
        public bool SupportsNegativePricing { get; set; }

        [XmlAttribute("supportsZeroQuantity")]
        public bool SupportsZeroQuantity { get; set; }

        [XmlAttribute("supportsNegativeQuantity")]
        public bool SupportsNegativeQuantity { get; set; }

        [XmlElement("detailEntity", Type = typeof(ConfigurableDetailEntity))]
        public ConfigurableDetailEntity DetailEntity { get; set; }

        /// <summary>
        /// Interface view over the same backing object as DetailEntity. The setter casts, so
        /// assigning null clears the detail, but assigning another IConfigurableDetailEntity
        /// implementation throws InvalidCastException.
        /// </summary>
        [XmlIgnore]
        public IConfigurableDetailEntity Detail
        {
            get => this.DetailEntity;
            set => this.DetailEntity = (ConfigurableDetailEntity) value;
        }

        /// <summary>
        /// MemberwiseClone would leave both objects pointing at the same detail entity, so the
        /// detail is cloned separately; a null detail stays null.
        /// </summary>
        public ConfigurableEntity Clone()
        {
            var clone = this.MemberwiseClone() as ConfigurableEntity;
            clone.Detail = this.DetailEntity?.Clone();
            return clone;
        }

        /// <summary>
        /// Copies every scalar setting from the source and throws on a null source before changing
        /// anything.
        /// </summary>
        public void UpdateFrom(IConfigurableEntity entity)
        {
            if (entity == null) throw new ArgumentNullException(nameof(entity));

            this.IntegrationType = entity.IntegrationType;
            this.EntityName = entity.EntityName;
            this.IsEnabled = entity.IsEnabled;
            this.IdentifierFieldName = entity.IdentifierFieldName;
            this.PrimaryFieldName = entity.PrimaryFieldName;
            this.AccountFieldName = entity.AccountFieldName;
            this.ContactFieldName = entity.ContactFieldName;
            this.RecordNumberFieldName = entity.RecordNumberFieldName;
            this.PriceListFieldName = entity.PriceListFieldName;
            this.SupportsNegativePricing = entity.SupportsNegativePricing;
            this.SupportsZeroQuantity = entity.SupportsZeroQuantity;
            this.SupportsNegativeQuantity = entity.SupportsNegativeQuantity;
            // A source without a detail clears this one. Otherwise the existing DetailEntity
            // instance is updated in place, and one is created only when missing, so any reference
            // already held to this entity's detail keeps seeing the new values.
            if (entity.Detail == null)
            {
                this.DetailEntity = null;
            }
            else
            {
                if (this.DetailEntity == null) this.DetailEntity = new ConfigurableDetailEntity();
                this.DetailEntity.UpdateFrom(entity.Detail);
            }
        }
    }
}
