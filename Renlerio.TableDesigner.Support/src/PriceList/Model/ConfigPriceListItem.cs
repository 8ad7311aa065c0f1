using System;
using System.Collections.Generic;

namespace Renlerio.TableDesigner.Support.PriceList.Model
{
    /// <summary>
    /// One price of a price list (a row of CT_PriceListDetail) for an option of a series/model
    /// from an effective date, with the extra price-list property values of the row by property id.
    /// </summary>
    public class ConfigPriceListItem
    {
        public Guid? PriceListItemID { get; set; }
        public int PublishSetID { get; set; }
        public int PriceListID { get; set; }
        public string SeriesID { get; set; }
        public string ModelID { get; set; }
        public string OptionID { get; set; }
        public string CatID { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public decimal? Price { get; set; }
        public decimal? DiscountPct { get; set; }
        public decimal? MarkupPct { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }

        /// <summary>The level the price is assigned at (series, model…), as stored.</summary>
        public string AssignLevel { get; set; }
        public string OptionDescription { get; set; }
        public int OptionSeqNo { get; set; }
        public string SourceType { get; set; }

        public Dictionary<string, string> PriceListProps { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}
