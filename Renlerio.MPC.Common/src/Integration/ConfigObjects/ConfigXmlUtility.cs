/*
 * Reads line items out of configuration XML, given either as text or as an already parsed element.
 * The text overloads parse into an XElement and pass it to the same private helper as the element
 * overloads, so both forms find exactly the same direct "lineitem" children of the root. Ids come
 * from each item's "id" attribute, as integers from the public methods or as raw strings from the
 * internal one. Reading a single line's series id turns every kind of failure into one
 * ArgumentException that carries the formatted XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Schema;

using Renlerio.Common;
using Renlerio.Core.Utility.Xml;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Common.Integration.ConfigObjects
{
    public static class ConfigXmlUtility
    {

        #region publicFunc

        public static int[] GetConfigXmlLineItemIds(string configXml)
        {
            // A null or empty string gives an empty array without parsing; any other text must be
            // well-formed XML or XElement.Parse throws.
            if (!string.IsNullOrEmpty(configXml))
            {
                var lineItemElems = getLineItemElems(configXml);
                // int.Parse throws on an id that is not an integer, so one bad item fails the
                // whole call rather than being skipped.
                return lineItemElems.Select(id => int.Parse(id.GetAttrValue("id"))).ToArray();
            }
            return new int[0];
        }

        public static IEnumerable<int> GetConfigLineItemIds(XElement configElem)
        {
            if (configElem != null)
            {
                var lineItemElems = getLineItemElems(configElem);
                return lineItemElems.Select(id => int.Parse(id.GetAttrValue("id"))).ToArray();
            }
            return new int[0];
        }

        public static int GetLineItemCount(string configXml)
        {
            int lineItemCount = 0;
            if (!string.IsNullOrEmpty(configXml))
            {
                var lineItemElems = getLineItemElems(configXml);
                lineItemCount = lineItemElems.Count();
            }
            return lineItemCount;
        }

        public static int GetLineItemCount(XElement configElem)
        {
            int lineItemCount = 0;
            if (configElem != null)
            {
                var lineItemElems = getLineItemElems(configElem);
                lineItemCount = lineItemElems.Count();
            }
            return lineItemCount;
        }

        public static SeriesIdentifier GetCfgLineSeriesId(string cfgLineXml)      
        {
            var ret = SeriesIdentifier.Unspecified;
            XDocument xdoc = XDocument.Parse(cfgLineXml);
            // Unlike the Elements lookup in the helper, "//lineitem" matches at any depth, so the
            // first lineitem in document order is used even when it is not a child of the root.
            XElement lineItem = xdoc.XPathSelectElement("//lineitem");
            if (lineItem != null)
            {
                string seriesIdStr = lineItem.GetAttrValue("seriesid", null);
                if (!string.IsNullOrEmpty(seriesIdStr))
                {
                    try
                    {
                        ret = IdentifierBuilder.BySeriesId(seriesIdStr);
                    }
                    catch (Exception ex)
                    {
                        // The builder's own exception is kept as the inner exception, while the
                        // message shows the whole line XML.
                        throw new ArgumentException("Failed to extract SeriesID from configuration line XML:\r\n" + XmlCommon.FormatXml(cfgLineXml, false), "cfgLineXml", ex);
                    }
                }
            }
            // Unspecified is left here by a missing lineitem, a missing or empty seriesid, or a
            // builder that returned Unspecified, and all of these raise the same exception.
            if (ret == SeriesIdentifier.Unspecified)
            {
                throw new ArgumentException("Failed to extract SeriesID from configuration line XML:\r\n" + XmlCommon.FormatXml(cfgLineXml, false), "cfgLineXml");
            }
            return ret;
        }

        #endregion

        #region privFunc

        private static IEnumerable<XElement> getLineItemElems(string configXml)
        {
            XElement configElem = XElement.Parse(configXml);
            return getLineItemElems(configElem);
        }

        private static IEnumerable<XElement> getLineItemElems(XElement configElem)
        {
            // Only direct children are returned, and lazily: nothing is enumerated until a caller
            // uses Count, Select or ToArray.
            IEnumerable<XElement> lineItemElems = configElem.Elements("lineitem");
            return lineItemElems;
        }

        internal static IEnumerable<string> GetLineItemIds(XElement configElem)
        {
            IEnumerable<XElement> lineItemElems = getLineItemElems(configElem);
            // Unlike the int methods, this does not materialize, so the attributes are read only
            // when the caller enumerates.
            return lineItemElems.Select(lineItem => lineItem.GetAttrValue("id"));
        }

        #endregion

    } // end of static class ConfigXmlUtility

} // end of namespace Renlerio.MPC.Common.Integration.ConfigObjects
