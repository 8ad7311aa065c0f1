/*
 * Wraps one option element of a category together with the assembly element paired with it. The
 * constructor reads the option's ids, description, quantity, unit price and child config id, and
 * loads its properties. From those properties it takes the host option id, ERP item number, CRM
 * description and CRM price. It also wraps the paired element as a ConfigAssembly. The Used*
 * properties choose among these alternative sources, and TryGetPropertyValue exposes the chosen
 * values under fixed names alongside the ordinary properties.
 */
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Xml;
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Renlerio.MPC.Common.Integration.ConfigObjects
{
    public class ConfigOption : ConfigElement
    {
        #region Private Members
        private readonly XElement _optionElem;
        /// <summary>
        /// Assembly element paired with this option; may be null.
        /// </summary>
        private readonly XElement _bomElem;
        private readonly string _optionXml;
        private readonly string _seriesId;

        private readonly string _bomXml;
        private readonly string _rid;
        private readonly string _catId;
        private readonly string _optionId;
        private readonly string _optionDesc;
        private readonly string _crmProductDesc;
        private readonly string _runtimeId;
        private readonly string _hostOptionId;
        private readonly string _erpItemNo;
        private readonly int? _childConfigId;
        private readonly int _configLineNo;
        private readonly decimal _quantity;
        private readonly decimal _unitPrice;
        private readonly decimal? _crmPrice;
        private readonly ConfigAssembly _assembly;
        #endregion

        /// <summary>
        /// Returns the first non-empty value of HostOptionId, ErpItemNo and RuntimeId, falling back
        /// to OptionId. For example, with no HostOptionID property and ERP_ItemNo "A-10", the
        /// result is "A-10" even when a runtimeId exists.
        /// </summary>
        public string UsedOptionId
        {
            get
            {
                return !string.IsNullOrEmpty(HostOptionId) ? HostOptionId : !string.IsNullOrEmpty(ErpItemNo) ? ErpItemNo : !string.IsNullOrEmpty(RuntimeId) ? RuntimeId : OptionId;
            }
        }

        public string CatId => _catId;

        public string OptionId => _optionId;

        public string OptionDesc => _optionDesc;

        public string RuntimeId => _runtimeId;

        public string HostOptionId => _hostOptionId;

        public string ErpItemNo => _erpItemNo;

        public int? ChildConfigId => _childConfigId;

        public string CrmProductDesc => _crmProductDesc;

        /// <summary>
        /// Returns the first non-empty value of the CRM_ProductDesc property and the description
        /// element, falling back to OptionId.
        /// </summary>
        public string UsedOptionDesc
        {
            get
            {
                return !string.IsNullOrEmpty(_crmProductDesc) ? _crmProductDesc : !string.IsNullOrEmpty(OptionDesc) ? OptionDesc : OptionId;
            }
        }

        public string Rid => _rid;

        public string OptionXml => _optionXml;

        public XElement OptionElem => _optionElem;

        public string BomXml => _bomXml;

        public XElement BomElem => _bomElem;

        public int ConfigLineNo => _configLineNo;

        public decimal Quantity => _quantity;

        public ConfigAssembly Assembly => _assembly;

        public decimal UnitPrice => _unitPrice;

        public decimal? CrmPrice => _crmPrice;

        /// <summary>
        /// A CRM_Price property, when present, overrides the unit price even if its value is zero.
        /// </summary>
        public decimal UsedUnitPrice => _crmPrice ?? _unitPrice;

        public string SeriesId => _seriesId;

        /// <summary>
        /// With a null option element, only the passed-in values and BomXml are set. Properties
        /// stays null, so the indexer lookups and TryGetPropertyValue's default case cannot be
        /// used.
        /// </summary>
        public ConfigOption(string seriesId, string rid, string catId, int configLineNo, XElement optionElem, XElement bomElem)
        {
            _rid = rid;
            _configLineNo = configLineNo;
            _optionElem = optionElem;
            _bomElem = bomElem;
            _seriesId = seriesId;
            _catId = catId;
            if (_optionElem != null)
            {
                _optionXml = _optionElem.ToString(SaveOptions.DisableFormatting);
                _optionId = _optionElem.GetAttrValue("id");
                _runtimeId = _optionElem.GetAttrValue("runtimeId");
                _optionDesc = _optionElem.Element("description")?.Value ?? string.Empty;
                // Quantity and unit price come from child elements rather than attributes. A
                // missing element counts as 0, and malformed text makes decimal.Parse throw.
                _quantity = decimal.Parse(_optionElem.Element("quantity")?.Value ?? "0", CultureInfo.InvariantCulture);
                _unitPrice = decimal.Parse(_optionElem.Element("unitprice")?.Value ?? "0", CultureInfo.InvariantCulture);
                // A missing or non-numeric childconfigid attribute leaves ChildConfigId null
                // instead of throwing.
                _childConfigId = int.TryParse(_optionElem.GetAttrValue("childconfigid"), out int childConfigId) ? (int?)childConfigId : null;

                SetProperties(_optionElem.GetXmlProperties() ?? new CaseInsensitiveDictionary<ConfigProperty>());

                // These lookups go through the inherited indexer, so SetProperties must run first;
                // a missing property gives null.
                _hostOptionId = this["HostOptionID"]?.StringValue;
                _erpItemNo = this["ERP_ItemNo"]?.StringValue;
                _crmProductDesc = this["CRM_ProductDesc"]?.StringValue;

                var crmPriceValue = this["CRM_Price"]?.StringValue;

                // An empty CRM_Price is treated as absent, so UsedUnitPrice keeps the unit price;
                // a malformed value throws.
                if (!string.IsNullOrEmpty(crmPriceValue))
                {
                    _crmPrice = decimal.Parse(crmPriceValue, CultureInfo.InvariantCulture);
                }

                if (_bomElem != null)
                {
                    // The assembly is given this option's rid explicitly but no series id, so its
                    // SeriesId comes only from seriesid attributes inside the element.
                    _assembly = new ConfigAssembly(rid, configLineNo, _bomElem);
                }
            }

            if (_bomElem != null)
            {
                _bomXml = bomElem.ToString(SaveOptions.DisableFormatting);
            }

        }

        /// <summary>
        /// Answers "description", "price"/"unitprice", "quantity" and "salescode" from the resolved
        /// Used* values and Quantity, matching the name in any letter case. These four return true
        /// even when the value is empty. Other names are looked up in the property dictionary as
        /// given. propId must not be null, because it is lowercased first.
        /// </summary>
        public bool TryGetPropertyValue(string propId, out ConfigProperty property)
        {
            // special cases taken from the option itself rather than from the Properties collection
            switch (propId.ToLowerInvariant())
            {
                case "description":
                    property = new ConfigProperty(null, propId, UsedOptionDesc);
                    return true;
                case "price":
                case "unitprice":
                    property = new ConfigProperty(null, propId, UsedUnitPrice);
                    return true;
                case "quantity":
                    property = new ConfigProperty(null, propId, Quantity);
                    return true;
                case "salescode":
                    property = new ConfigProperty(null, propId, UsedOptionId);
                    return true;
                default:
                    return Properties.TryGetValue(propId, out property);
            };
        }
    }
}
