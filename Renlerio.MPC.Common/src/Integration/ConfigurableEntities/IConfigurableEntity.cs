/*
 * Two read-only contracts describe how a configurable header entity and its line entity map onto
 * an integration's records. The header gives field names, an enable flag and quantity and pricing
 * flags, and reaches the line description through Detail. Nothing here computes a value;
 * implementers supply every one.
 */
namespace Renlerio.MPC.Common.Integration.ConfigurableEntities
{
    public interface IConfigurableEntity
    {
        string IntegrationType { get; }
        string EntityName { get; }
        bool SupportsDetails { get; }
        bool IsEnabled { get; }

        string IdentifierFieldName { get; }
        string PrimaryFieldName { get; }
        string AccountFieldName { get; }
        string ContactFieldName { get; }
        string RecordNumberFieldName { get; }
        string PriceListFieldName { get; }

        /// <summary>
        /// Three separate flags, each read on its own rather than as one combined level.
        /// </summary>
        bool SupportsZeroQuantity { get; }
        bool SupportsNegativeQuantity { get; }
        bool SupportsNegativePricing { get; }

        IConfigurableDetailEntity Detail { get; }
    }

    public interface IConfigurableDetailEntity
    {
        string EntityName { get; }
        string ParentLinkFieldName { get; }
        string SequenceFieldName { get; }
        string ProductIdFieldName { get; }
        string PricelistEntryIdFieldName { get; }
        string UnitPriceFieldName { get; }
        string QuantityFieldName { get; }
        string DescriptionFieldName { get; }
    }
}
