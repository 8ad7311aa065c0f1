/*
 * Reads XML attributes with a fallback. A missing attribute, or for booleans an unparsable one,
 * yields the caller's default instead of an exception.
 */
using System;
using System.Xml.Linq;

namespace Renlerio.TableDesigner.Support.Model
{
    static class Extensions
    {
        public static string GetAttributeStringValue(this XElement element, string attributeName, string defaultValue)
        {
            string retVal = defaultValue;

            XAttribute attr = element.Attribute(XName.Get(attributeName));
            if (attr != null)
            {
                // A present but empty attribute returns "", not the default.
                retVal = attr.Value;
            }

            return retVal;
        }

        public static bool GetAttributeBoolValue(this XElement element, string attributeName, bool defaultValue)
        {
            bool retVal = defaultValue;

            XAttribute attr = element.Attribute(XName.Get(attributeName));
            if (attr != null)
            {
                try
                {
                    // The explicit bool conversion throws FormatException on text such as "yes";
                    // it is caught here, so the default is kept.
                    retVal = (bool)attr;
                }
                catch (FormatException) { }
            }

            return retVal;
        }
    }
}
