/*
 * Static helpers that read the lineitem elements sitting directly under a configuration root, from
 * either XML text or a parsed XElement. The string overloads parse the text on each call and then
 * share the element overload, so both report the same items; lineitems nested under childconfigs
 * are not included. The public id and count methods return an empty array or zero for null or
 * empty input instead of throwing. GetCfgLineSeriesId, in contrast, throws ArgumentException
 * whenever it cannot produce a specified SeriesIdentifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Renlerio.Common;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.MSAx.Core.Config
{
    public static class ConfigXmlUtility
    {
        /// <summary>
        /// Ids are parsed with Int32.Parse, so a non-numeric id throws FormatException.
        /// </summary>
        public static int[] GetConfigXmlLineItemIds(string configXml)
        {
            if (!String.IsNullOrEmpty(configXml))
            {
                var lineItemElems = getLineItemElems(configXml);
                return lineItemElems.Select(id => Int32.Parse(id.GetAttrValue("id"))).ToArray();
            }
            return new int[0];
        }

        /// <summary>
        /// Returns all lineitem IDs from the configuration element
        /// </summary>
        /// <param name="configElem">Element representing the configuration XML</param>
        /// <returns>Collection of lineitem IDs</returns>
        public static IEnumerable<int> GetConfigLineItemIds(XElement configElem)
        {
            if (configElem != null)
            {
                var lineItemElems = getLineItemElems(configElem);
                // ToArray runs the query now, so a bad id throws here and the result is a fixed
                // snapshot; ConfigEntity stores it as its LineItemIds.
                return lineItemElems.Select(id => Int32.Parse(id.GetAttrValue("id"))).ToArray();
            }
            return new int[0];
        }
        

        public static int GetLineItemCount(string configXml)
        {
            var i = 0;
            if (!String.IsNullOrEmpty(configXml))
            {
                var lineItemElems = getLineItemElems(configXml);
                // Count walks the direct lineitem children; the text is parsed on every call, so a
                // caller holding an element can use the XElement overload instead.
                i = lineItemElems.Count();
            }
            return i;
        }

        public static int GetLineItemCount(XElement configElem)
        {
            var i = 0;
            if (configElem != null)
            {
                var lineItemElems = getLineItemElems(configElem);
                i = lineItemElems.Count();
            }
            return i;
        }

        /// <summary>
        /// Extracts the VENTO SeriesId from the column encodedxml from saved configuration line
        /// </summary>
        /// <param name="cfgLineXml"></param>
        /// <returns></returns>
        public static SeriesIdentifier GetCfgLineSeriesId(string cfgLineXml)
        {
            // Unspecified marks "no id found"; if it survives to the check below, the id could not
            // be read.
            SeriesIdentifier output = SeriesIdentifier.Unspecified;

            // First, attempt to read the entire configuration XML; this is the most common format used
            //      across the assembly
            XDocument doc = XDocument.Parse(cfgLineXml);
            // //lineitem picks the first lineitem at any depth, so both a full configuration and a
            // lone lineitem fragment are accepted.
            XElement lineItem = doc.XPathSelectElement("//lineitem");

            if (lineItem != null)
            {
                var seriesId = lineItem.GetAttrValue("seriesid");

                if(!string.IsNullOrEmpty(seriesId))
                {
                    try
                    {
                        output = IdentifierBuilder.BySeriesId(seriesId);
                    }
                    catch(Exception ex)
                    {
                        // Wraps the builder's exception as the inner exception and puts the
                        // formatted XML in the message.
                        throw new ArgumentException("Failed to extract SeriesID from configuration line XML:\r\n" + cfgLineXml.FormatXml(false), nameof(cfgLineXml), ex);
                    }
                }
            }

            // Reached with Unspecified when no lineitem exists, its seriesid is missing or empty,
            // or the builder returned Unspecified.
            if(output == SeriesIdentifier.Unspecified)
                throw new ArgumentException("Failed to extract SeriesID from configuration line XML:\r\n" + cfgLineXml.FormatXml(false), nameof(cfgLineXml));

            return output;
        }

        private static IEnumerable<XElement> getLineItemElems(string configXml)
        {
            XElement configElem = XElement.Parse(configXml);
            return getLineItemElems(configElem);
        }

        private static IEnumerable<XElement> getLineItemElems(XElement configElem)
        {
            // Elements is lazy and looks at direct children only.
            var lineItemElems = configElem.Elements("lineitem");
            return lineItemElems;
        }

        /// <summary>
        /// Keeps the ids as text, so unlike the int versions it does not parse them.
        /// </summary>
        internal static IEnumerable<string> GetLineItemIds(XElement configElem)
        {
            var lineItemElems = getLineItemElems(configElem);
            var list = new List<string>();

            foreach (var item in lineItemElems)
            {
                list.Add(item.GetAttrValue("id"));
            }

            return list;
        }
    }
}
