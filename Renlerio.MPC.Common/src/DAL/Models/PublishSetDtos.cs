using System;

namespace Renlerio.MPC.Common.DAL.Models
{
    /// <summary>
    /// A publish set with its display settings (CT_PublishSet and CT_PublishSetInfo); as a row of
    /// GetPublishSetInfo, one category of the publish set with its pricing flags.
    /// </summary>
    public class PublishSetInfoDto
    {
        public int PublishSetId { get; set; }
        public Guid PublishSetGuid { get; set; }
        public string PublishSetName { get; set; }
        public string FriendlyName { get; set; }
        public int SeqNo { get; set; }
        public bool PublishRequired { get; set; }
        public string SeriesTemplate { get; set; }
        public string SeriesOptionTemplate { get; set; }
        public string ConfigScreenTemplate { get; set; }

        public string CategoryId { get; set; }
        public bool DirectPrice { get; set; }
        public bool AllowZeroNegQty { get; set; }
        public bool SuppressSalesLines { get; set; }
    }

    /// <summary> A series' default price list: a price list id or name. </summary>
    public class SeriesDefaultPriceListDto
    {
        public string SeriesId { get; set; }
        public string DefaultPriceList { get; set; }
    }

    /// <summary> A model's default price list, and its variant's when the row is for a variant. </summary>
    public class ModelDefaultPriceListDto
    {
        public string SeriesId { get; set; }
        public string ModelId { get; set; }
        public string BaseModelDefaultPriceList { get; set; }
        public string ModelVariantId { get; set; }
        public string DefaultPriceList { get; set; }
    }
}
