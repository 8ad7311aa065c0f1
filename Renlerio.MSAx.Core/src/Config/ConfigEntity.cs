using System.Xml.Linq;
using Renlerio.Core.Utility.Xml;
using System.Collections.Generic;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using System.Linq;
using Renlerio.Common;

namespace Renlerio.MSAx.Core.Config
{
    /// <summary>
    /// This object access all the information in all lineitems of the configuration XML.
    /// This object does not transform the configuration.
    /// </summary>
    public class ConfigEntity
    {
        private readonly string _configXml;
        private readonly bool _includeBOM;

        private Dictionary<int, ConfigLine> _lineItems = new Dictionary<int, ConfigLine>();
        private readonly XElement _configElem;

        /// <summary>
        /// Stores the entire configuration XML
        /// </summary>
        public string ConfigXml { get { return _configXml; } }

        /// <summary>
        /// Stores the entire configuration XML element
        /// </summary>
        public XElement ConfigElem { get { return _configElem; } }
        
        /// <summary>
        /// Stores all lineitem IDs from the configuration XML
        /// </summary>
        public IEnumerable<int> LineItemIds { get { return _lineItemIds; } }

        /// <summary>
        /// Indicates whether BOM information is read for each line item
        /// </summary>
        public bool IncludeBOM { get { return _includeBOM; } }

        private readonly IEnumerable<int> _lineItemIds;

        /// <summary>
        /// Parses the whole document once up front; malformed XML throws here, and an id attribute
        /// that is not an integer makes GetConfigLineItemIds throw.
        /// </summary>
        public ConfigEntity(string configXml, bool includeBOM = true)
        {
            _configXml = configXml;
            _configElem = XElement.Parse(_configXml);
            _lineItemIds = ConfigXmlUtility.GetConfigLineItemIds(_configElem);
            _includeBOM = includeBOM;
        }

        /// <summary>
        /// fetch configuration entity container that is build from the given lineitem ID
        ///     use this to get fragment of the configuration context
        /// </summary>
        /// <param name="lineItemId">Configuration Line item ID</param>
        /// <returns></returns>
        public ConfigLine this[int lineItemId]
        {
            // Builds a ConfigLine on first access and caches it by id, so later reads return the
            // same instance and its options, BOM and nested lines are parsed only once.
            get
            {
                ConfigLine configEntityLine = null;
                _lineItems.TryGetValue(lineItemId, out configEntityLine);
                if (configEntityLine == null)
                {
                    // A ConfigLine is returned even for an id that is not in the document; its
                    // properties stay at their defaults (ConfigLineNo 0, null XML) and it is
                    // cached like any other.
                    configEntityLine = generateConfigEntityLine(lineItemId);
                    if (configEntityLine != null)
                    {
                        _lineItems.Add(lineItemId, configEntityLine);
                    }
                }
                return configEntityLine;
            }
        }

        /// <summary>
        /// Generate the configuration entity container.
        /// </summary>
        /// <param name="lineItemId">Configuation lineitem Id</param>
        /// <returns></returns>
        private ConfigLine generateConfigEntityLine(int lineItemId)
        {
            // Get the line item element from the configuration
            if(_configElem == null) { return null; }
            // Ids are compared as invariant-culture text, so an attribute written as "007" does
            // not match line item 7.
            XElement lineItemElem = _configElem.Elements("lineitem").FirstOrDefault(x => x.Attribute("id") != null && x.Attribute("id").Value == lineItemId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return new ConfigLine(lineItemElem, "", _includeBOM);
        }
    }
}
