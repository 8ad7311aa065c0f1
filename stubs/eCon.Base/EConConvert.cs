// Stands for eCon.Base.EConConvert of the e-con data-source SDK: conversions of the values that
// its web services write into their collection XML (namespace http://www.e-consolutions.com/webservices/).
using System.Xml;

namespace eCon.Base
{
    public static class EConConvert
    {
        /// <summary>
        /// The text of a value as the service wrote it into an XML element: characters that XML
        /// cannot hold are escaped as _xHHHH_ there and are restored here; null stays null.
        /// </summary>
        public static string FromXmlString(string xmlValue) => xmlValue == null ? null : XmlConvert.DecodeName(xmlValue);

        /// <summary> The inverse of <see cref="FromXmlString"/>. </summary>
        public static string ToXmlString(string value) => value == null ? null : XmlConvert.EncodeName(value);
    }
}
