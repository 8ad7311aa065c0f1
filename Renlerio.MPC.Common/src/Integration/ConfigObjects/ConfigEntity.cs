/*
 * Wraps a configuration XML string, which the constructor parses once into an element and a list
 * of line item ids taken from ConfigXmlUtility. The indexer builds line items lazily from the
 * matching "lineitem" element and caches them by id. Enumeration walks the id list in order
 * through that indexer, so it fills and reuses the cache. Host header extraction runs a regex over
 * the raw string and does not use the parsed tree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Renlerio.MPC.Common.Integration.ConfigObjects
{
    public class ConfigEntity
        : IEnumerable<ConfigLine>
    {
        #region Properties

        /// <summary>
        /// The lazy quantifier spans newlines, so DATA captures from the first opening hostheader
        /// tag through the nearest closing tag, with both tags included.
        /// </summary>
        private static readonly Regex _regHostHeader = new Regex(@"(?'DATA'(?:<hostheader>(?:.|[\r\n])*?)</hostheader>)", RegexOptions.IgnorePatternWhitespace|RegexOptions.Multiline);
        private readonly string _configXml;
        private readonly XElement _configElem;
        private readonly Dictionary<int, ConfigLine> _lineItems = new Dictionary<int, ConfigLine>();
        private readonly IEnumerable<int> _lineItemIds;
        /// <summary>
        /// Read only when a line is first generated, so changing it later leaves already cached
        /// lines unchanged.
        /// </summary>
        public bool IncludeOverrides;

        public string ConfigXml
        {
            get { return _configXml; }
        }
        public XElement ConfigElem
        {
            get { return _configElem; }
        }
        public IEnumerable<int> LineItemIds
        {
            get { return _lineItemIds; }
        }

        #endregion Properties

        #region Constructor

        public ConfigEntity(string configXml, bool includeOverrides = true)
        {
            // Whitespace-only input is rejected with the same exception as null, and malformed XML
            // makes XElement.Parse throw.
            if (string.IsNullOrWhiteSpace(configXml)) throw new ArgumentNullException(nameof(configXml));

            _configXml = configXml;
            _configElem = XElement.Parse(_configXml);
            _lineItemIds = ConfigXmlUtility.GetConfigLineItemIds(_configElem);
            IncludeOverrides = includeOverrides;
        }

        #endregion Constructor

        #region Line Items

        public ConfigLine this[int lineItemId]
        {
            get
            {
                ConfigLine ret = null;
                _lineItems.TryGetValue(lineItemId, out ret);
                if (ret != null) return ret;

                ret = generateConfigEntityLine(lineItemId);
                if (ret != null)
                {
                    _lineItems.Add(lineItemId, ret);
                }
                return ret;
            }
        }
       
        private ConfigLine generateConfigEntityLine(int lineItemId)
        {
            if (_configElem == null) return null;
            var xconfigLine = _configElem.Elements("lineitem")
                .FirstOrDefault(x => x.Attribute("id") != null
                    && x.Attribute("id").Value == lineItemId.ToString(CultureInfo.InvariantCulture));
            // When no lineitem has the id, xconfigLine is null and is still passed to ConfigLine.
            return new ConfigLine(xconfigLine, "", IncludeOverrides);
        }


        private IEnumerable<ConfigLine> getConfigLines()
        {
            // Deferred, so each enumeration re-reads the id list and goes through the caching
            // indexer.
            return _lineItemIds.Select(lineItemId => this[lineItemId]);
        }

        #endregion Line Items

        #region IEnumerable<ConfigLine> Members

        public IEnumerator<ConfigLine> GetEnumerator()
        {
            return getConfigLines().GetEnumerator();
        }

        #endregion IEnumerable<ConfigLine> Members

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion IEnumerable Members

        public string ExtractHostHeaderData()
        {
            if (_configXml != null)
            {
                Match m = _regHostHeader.Match(_configXml);
                if (m.Success) return m.Groups["DATA"].Value;
            }
            return string.Empty;
        }
    }
}
