/*
 * Wraps one option element of a line item together with the BOM assembly element that ConfigLine
 * matched to it by rid. The constructor reads id, runtimeId, description, quantity, unit price and
 * a property bag from the option element, then takes ERP_ItemNo, CRM_ProductDesc and CRM_Price
 * through the inherited indexer. The Used* properties pick a value by priority, so callers get the
 * override when one is present, and Assembly turns the matched BOM element into a ConfigAssembly
 * tree.
 */
using System.Globalization;
using System.Xml.Linq;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.MSAx.Core.Config
{
    public class ConfigOption : ConfigElement
    {
        /// <summary>
        /// Priority ErpItemNo, then RuntimeId, then OptionId, skipping null or empty values: with
        /// no ERP_ItemNo and runtimeId "R1" the result is "R1".
        /// </summary>
        public string UsedOptionId
        {
            get { return !string.IsNullOrEmpty(ErpItemNo) ? ErpItemNo : !string.IsNullOrEmpty(RuntimeId) ? RuntimeId : OptionId; }
        }

        public string OptionId { get; }

        public string OptionDesc { get; }
        public string RuntimeId { get; }
        public string ErpItemNo { get; }
        public string CrmProductDesc { get; }

        /// <summary>
        /// Priority CrmProductDesc, then OptionDesc, then OptionId, each skipped when null or
        /// empty.
        /// </summary>
        public string UsedOptionDesc
        {
            get { return !string.IsNullOrEmpty(CrmProductDesc) ? CrmProductDesc : !string.IsNullOrEmpty(OptionDesc) ? OptionDesc : OptionId; }
        }

        public string Rid { get; }
        
        public string OptionXml { get; }
        public XElement OptionElem { get; }

        public string BomXml { get; }
        public XElement BomElem { get; }

        public int ConfigLineNo { get; }
        public decimal Quantity { get; }
        public ConfigAssembly Assembly { get; }
        public decimal UnitPrice { get; }
        public decimal? CrmPrice { get; }
        /// <summary>
        /// CrmPrice when CRM_Price was given, else UnitPrice: CRM_Price "12.50" with unitprice 10
        /// gives 12.50.
        /// </summary>
        public decimal UsedUnitPrice
        {
            get { return CrmPrice ?? UnitPrice; }
        }

        public string SeriesId { get; }

        public ConfigOption(string seriesId, string rid, int configLineNo, XElement optionElem, XElement bomElem)
        {
            Rid = rid;
            ConfigLineNo = configLineNo;
            OptionElem = optionElem;
            BomElem = bomElem;
            SeriesId = seriesId;

            if(OptionElem != null)
            {
                OptionXml = optionElem.ToString(SaveOptions.DisableFormatting);
                OptionId = optionElem.GetAttrValue("id");
                // 001's writers leave runtimeId out when it equals the option id; UsedOptionId then
                // falls back to OptionId.
                RuntimeId = optionElem.GetAttrValue("runtimeId", null);
                var descElem = optionElem.Element("description");
                // A missing description element gives an empty string rather than null, so
                // UsedOptionDesc then falls through to OptionId.
                OptionDesc = descElem != null ? descElem.Value : string.Empty;
                var quantityElem = optionElem.Element("quantity");
                // Missing quantity or unit price elements read as 0; parsing uses the invariant
                // culture the line item XML is written in.
                Quantity = decimal.Parse(quantityElem != null ? quantityElem.Value : "0", CultureInfo.InvariantCulture);
                var unitPriceElem = optionElem.Element("unitprice");
                UnitPrice = decimal.Parse(unitPriceElem != null ? unitPriceElem.Value : "0", CultureInfo.InvariantCulture);
                _properties = optionElem.GetXmlProperties();

                if (_properties == null)
                {
                    _properties = new Renlerio.Core.Utility.Collections.CaseInsensitiveDictionary<string>();
                }

                ErpItemNo = this["ERP_ItemNo"];
                CrmProductDesc = this["CRM_ProductDesc"];

                string crmPrice = this["CRM_Price"];
                // CrmPrice stays null unless CRM_Price holds text; text that is not a number makes
                // decimal.Parse throw FormatException.
                if (!string.IsNullOrEmpty(crmPrice))
                {
                    CrmPrice = decimal.Parse(crmPrice, CultureInfo.InvariantCulture);
                }

                if (BomElem != null)
                {
                    // Built only when both the option and BOM elements exist; the option's rid and
                    // line number go to the root assembly, and the line number on to every
                    // sub-assembly.
                    Assembly = new ConfigAssembly(rid, configLineNo, BomElem);
                }
            }

            // BomXml is set from the BOM element even when the option element is null.
            if (BomElem != null)
            {
                BomXml = bomElem.ToString(SaveOptions.DisableFormatting);
            }
 
        }
    }
}
