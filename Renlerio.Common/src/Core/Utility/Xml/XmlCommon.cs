using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace Renlerio.Core.Utility.Xml
{
    /// <summary>
    /// Reading values out of XML through XPath navigators, and writing and encoding XML text.
    /// </summary>
    public static class XmlCommon
    {
        /// <summary> A navigator over an XML string (no DTD or external entity is resolved). </summary>
        public static XPathNavigator GetNavigator(this string xml)
        {
            using (var reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                return new XPathDocument(reader).CreateNavigator();
        }

        public static XPathNavigator GetNavigatorFromFile(string filePath)
        {
            using (var reader = XmlReader.Create(filePath, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                return new XPathDocument(reader).CreateNavigator();
        }

        public static bool NodeExists(XPathNavigator nav, string xpath)
        {
            return nav?.SelectSingleNode(xpath) != null;
        }

        /// <summary> The text of the first node the XPath selects, or the default when there is none. </summary>
        public static string GetNodeValue(this XPathNavigator nav, string xpath, string defaultValue)
        {
            XPathNavigator node = nav?.SelectSingleNode(xpath);
            return node == null ? defaultValue : node.Value;
        }

        /// <summary> The text of the first node the XPath selects, or null when there is none. </summary>
        public static string GetNodeValue(this XPathNavigator nav, string xpath) => GetNodeValue(nav, xpath, null);

        /// <summary>
        /// The value of the first node the XPath selects, converted to T (in the given culture,
        /// invariant by default; "1" and "0" are accepted for booleans). A missing node, or text
        /// that does not convert, gives the default.
        /// </summary>
        public static T GetNodeValue<T>(XPathNavigator nav, string xpath, T defaultValue, CultureInfo culture = null)
        {
            XPathNavigator node = nav?.SelectSingleNode(xpath);
            return node == null ? defaultValue : convert(node.Value, defaultValue, culture);
        }

        /// <summary> The value of the attribute of the current node, or the default when it is missing. </summary>
        public static string GetAttributeValue(this XPathNavigator nav, string name, string defaultValue = null)
        {
            XPathNavigator attr = nav?.Clone();
            return attr != null && attr.MoveToAttribute(name, string.Empty) ? attr.Value : defaultValue;
        }

        public static T GetAttributeValue<T>(XPathNavigator nav, string name, T defaultValue)
        {
            string value = GetAttributeValue(nav, name, (string)null);
            return value == null ? defaultValue : convert(value, defaultValue);
        }

        /// <summary> The attribute of the reader's current element converted to T, or the default when it is missing or does not convert. </summary>
        public static T GetAttributeValue<T>(this XmlReader reader, string name, T defaultValue)
        {
            string value = reader?.GetAttribute(name);
            return value == null ? defaultValue : convert(value, defaultValue);
        }

        internal static T convert<T>(string text, T defaultValue, CultureInfo culture = null)
        {
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            text = text.Trim();
            try
            {
                if (type == typeof(bool) && (text == "1" || text == "0")) return (T)(object)(text == "1");
                if (type.IsEnum) return (T)Enum.Parse(type, text, true);
                return (T)TypeDescriptor.GetConverter(type).ConvertFromString(null, culture ?? CultureInfo.InvariantCulture, text);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is NotSupportedException || ex.InnerException is FormatException)
            {
                return defaultValue;
            }
        }

        /// <summary> Writes the document, indented, in UTF-8 without a byte order mark. </summary>
        public static void WriteXmlToFile(string filePath, XmlDocument doc)
        {
            WriteXmlToFile(filePath, doc, new UTF8Encoding(false));
        }

        public static void WriteXmlToFile(string filePath, XmlDocument doc, Encoding encoding)
        {
            using (var writer = XmlWriter.Create(filePath, new XmlWriterSettings { Indent = true, Encoding = encoding }))
                doc.Save(writer);
        }

        /// <summary>
        /// The XML indented for reading. Text that does not parse is returned as it is, unless
        /// throwOnError is set.
        /// </summary>
        public static string FormatXml(this string xml, bool throwOnError)
        {
            if (string.IsNullOrEmpty(xml)) return xml;
            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException) when (!throwOnError)
            {
                return xml;
            }
            return FormatXml(doc, throwOnError);
        }

        public static string FormatXml(string xml) => FormatXml(xml, false);

        public static string FormatXml(XmlDocument doc, bool throwOnError)
        {
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
                doc.Save(writer);
            return sb.ToString();
        }

        /// <summary> The attribute of an element node, or null when it is missing. </summary>
        public static string GetAttributeValue(this XmlNode node, string name) => node?.Attributes?[name]?.Value;

        /// <summary> The attribute of an element node converted to T, or the default when it is missing or does not convert. </summary>
        public static T GetAttributeValue<T>(this XmlNode node, string name, T defaultValue)
        {
            string value = node.GetAttributeValue(name);
            return value == null ? defaultValue : convert(value, defaultValue);
        }

        /// <summary> Sets the attribute on an element node, adding it when missing; returns the node, so calls chain. </summary>
        public static XmlNode SetAttributeValue(this XmlNode node, string name, string value)
        {
            var attr = node.Attributes[name];
            if (attr == null)
            {
                attr = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attr);
            }
            attr.Value = value;
            return node;
        }

        /// <summary> Escapes the five XML special characters (&amp; &lt; &gt; &quot; &apos;). </summary>
        /// <summary>
        /// Removes the whitespace between markup tags ("&lt;b&gt; \r\n &lt;i&gt;" gives
        /// "&lt;b&gt;&lt;i&gt;"); text inside elements keeps its spaces.
        /// </summary>
        public static string StripXmlWhitespace(this string xml)
        {
            return xml == null ? null : System.Text.RegularExpressions.Regex.Replace(xml, @">\s+<", "><");
        }

        /// <summary> Whether the text is one CDATA section, surrounding whitespace aside. </summary>
        public static bool IsCData(string value)
        {
            string s = value?.Trim();
            return s != null && s.StartsWith("<![CDATA[", StringComparison.Ordinal) && s.EndsWith("]]>", StringComparison.Ordinal);
        }

        /// <summary> The attributes of the navigator's current element as name/value pairs, in document order. </summary>
        public static System.Collections.Generic.List<StringPair> GetAttributes(XPathNavigator nav)
        {
            var result = new System.Collections.Generic.List<StringPair>();
            XPathNavigator attr = nav?.Clone();
            if (attr != null && attr.MoveToFirstAttribute())
            {
                do result.Add(new StringPair(attr.Name, attr.Value));
                while (attr.MoveToNextAttribute());
            }
            return result;
        }

        public static string XmlEncode(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        /// <summary> Reverses <see cref="XmlEncode"/>. </summary>
        public static string XmlDecode(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return value.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }
    }

    /// <summary> Building and inspecting XmlDocument nodes. </summary>
    public static class XmlDocumentCommon
    {
        /// <summary>
        /// The node the XPath selects under the parent; when there is none, a new child element
        /// with the given name is appended and returned.
        /// </summary>
        public static XmlNode GetNode(XmlNode parent, string xpath, string name)
        {
            return parent.SelectSingleNode(xpath) ?? AppendSimpleNode(parent, name);
        }

        /// <summary> Appends an element with the given name (and text, when it is not null). </summary>
        public static XmlElement AppendSimpleNode(this XmlNode parent, string name, string value = null)
        {
            XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
            XmlElement node = (XmlElement)parent.AppendChild(doc.CreateElement(name));
            if (value != null) node.InnerText = value;
            return node;
        }

        public static XmlAttribute AppendAttribute(this XmlNode node, string name, string value)
        {
            XmlAttribute attr = node.OwnerDocument.CreateAttribute(name);
            attr.Value = value;
            return node.Attributes.Append(attr);
        }

        public static bool NodeExists(this XmlNode node, string xpath)
        {
            return node.SelectSingleNode(xpath) != null;
        }

        /// <summary> The encoding named in the XML declaration, or "utf-8" when there is none. </summary>
        public static string GetEncoding(this XmlDocument doc)
        {
            var decl = doc.FirstChild as XmlDeclaration;
            return string.IsNullOrEmpty(decl?.Encoding) ? "utf-8" : decl.Encoding;
        }
    }
}
