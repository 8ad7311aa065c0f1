using System;
using Renlerio.Common;
using Renlerio.TableDesigner.Support.Model;

namespace Renlerio.TableDesigner.Support.PriceList.Model
{
    /// <summary>
    /// A price list of the design database (a row of CT_PriceListMaster).
    /// </summary>
    public class ConfigPriceList : IEditableTable, ITreeViewTable
    {
        public int PublishSetID { get; set; }
        /// <summary>Null until the price list has been inserted and given its id.</summary>
        public int? PriceListID { get; set; }
        public string Name { get; set; }
        /// <summary>The id of the matching price list in the host (ERP/CRM) system.</summary>
        public string HostPriceListID { get; set; }
        public string Description { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public PriceListBehavior Behavior { get; set; }
        public bool IsEnabled { get; set; } = true;
        public string Format { get; set; }
        public string FormatDescriptor { get; set; }
        public string BaseCurrency { get; set; }
        public string DiscountPct { get; set; }
        public string MarkupPct { get; set; }

        /// <summary>The price list's name is its id as a design table.</summary>
        public string Id { get { return Name; } }

        public bool IsPriceList { get { return true; } }

        /// <summary>The price list that prices every product (id 0, as in the configurator's PriceListInfo).</summary>
        public bool IsAllProducts { get { return PriceListID == AllProductsPriceListId; } }

        private const int AllProductsPriceListId = 0;

        public string TableDisplayName { get { return Name; } }

        public override string ToString()
        {
            return Name;
        }
    }
}
