/*
 * Stores the names of the fields that a detail entity uses for its parent link, sequence, product,
 * price-list entry, unit price, quantity and description, each read from and written to an XML
 * attribute. Instances can be shallow-copied with Clone or overwritten in place from any
 * IConfigurableDetailEntity.
 */
namespace Renlerio.MPC.Common.Integration.ConfigurableEntities
{
    using System;
    using System.Xml.Serialization;

    public class ConfigurableDetailEntity : IConfigurableDetailEntity
    {
        [XmlAttribute("entityName")]
        public string EntityName { get; set; } 

        [XmlAttribute("parentLinkFieldName")]
        public string ParentLinkFieldName { get; set; } 

        [XmlAttribute("sequenceFieldName")]
        public string SequenceFieldName { get; set; } 

        [XmlAttribute("productIdFieldName")]
        public string ProductIdFieldName { get; set; } 

        [XmlAttribute("pricelistEntryIdFieldName")]
        public string PricelistEntryIdFieldName { get; set; } 

        [XmlAttribute("unitPriceFieldName")]
        public string UnitPriceFieldName { get; set; } 

        [XmlAttribute("quantityFieldName")]
        public string QuantityFieldName { get; set; } 

        [XmlAttribute("descriptionFieldName")]
        public string DescriptionFieldName { get; set; } 


        /// <summary>
        /// Every property is a string, so a memberwise copy is enough: reassigning a property on
        /// the copy leaves the original's value unchanged.
        /// </summary>
        public ConfigurableDetailEntity Clone()
        {
            return this.MemberwiseClone() as ConfigurableDetailEntity;
        }

        /// <summary>
        /// Overwrites all eight properties, including with null values, so the target ends up
        /// identical to the source. A null source throws before any property is changed.
        /// </summary>
        public void UpdateFrom(IConfigurableDetailEntity detail)
        {
            if (detail == null) throw new ArgumentNullException(nameof(detail));

            this.EntityName = detail.EntityName; 
            this.ParentLinkFieldName = detail.ParentLinkFieldName; 
            this.SequenceFieldName = detail.SequenceFieldName; 
            this.ProductIdFieldName = detail.ProductIdFieldName; 
            this.PricelistEntryIdFieldName = detail.PricelistEntryIdFieldName; 
            this.UnitPriceFieldName = detail.UnitPriceFieldName; 
            this.QuantityFieldName = detail.QuantityFieldName; 
            this.DescriptionFieldName = detail.DescriptionFieldName; 
        }
    }
}
