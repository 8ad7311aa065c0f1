/*
 * Turns the property children of an element into a case-insensitive dictionary of ConfigProperty
 * keyed by property id. Two layouts are accepted. One is "property" children, which ConfigProperty
 * parses itself. The other, used only when no "property" child exists, is "prop" children whose
 * "id" and "val" attributes are read here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

using Renlerio.Core.Utility.Xml;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.Integration.ConfigObjects
{

    internal static class Extensions
    {
        //  GetXmlProperties assumes that the element is at least the 1st level of 'property' or 'prop'.
        public static CaseInsensitiveDictionary<ConfigProperty> GetXmlProperties(this XElement element)
        {
            CaseInsensitiveDictionary<ConfigProperty> ret = null;
            // The relative XPath matches only direct children named "property", which is why the
            // element must sit one level above them.
            IEnumerable<XElement> propsElems = element.XPathSelectElements("property");
            if (propsElems != null && propsElems.Any())
            {
                ret = new CaseInsensitiveDictionary<ConfigProperty>();
                foreach (XElement prop in propsElems)
                {
                    ConfigProperty config = new ConfigProperty(prop);
                    ret.Add(config.PropId, config);
                }
                return ret;
            }
            else
            {
                // Reached only when no "property" child exists; an element with neither kind gets
                // an empty dictionary from this branch, not null.
                IEnumerable<XElement> props = element.XPathSelectElements("prop");
                if (props != null)
                {
                    ret = new CaseInsensitiveDictionary<ConfigProperty>();
                    foreach (XElement prop in props)
                    {
                        string propId = prop.GetAttrValue("id", null);
                        string val = prop.GetAttrValue("val", null);
                        ConfigProperty propInfo = new ConfigProperty(prop, propId, val);
                        // A repeated id does not fail for "prop" children; the last one in
                        // document order wins, e.g. two props with id "A" leave the second in the
                        // dictionary.
                        if (!ret.ContainsKey(propId))
                        {
                            ret.Add(propId, propInfo);
                        }
                        else
                        {
                            ret[propId] = propInfo;
                        }
                    }
                    return ret;
                }
                else
                    return null;
            }
        }

    }  // end of static class Extensions

}  // end of namespace Renlerio.MPC.Common.Integration.ConfigObjects
