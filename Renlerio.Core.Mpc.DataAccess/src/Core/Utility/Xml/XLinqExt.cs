/*
 * Extension helpers for LINQ to XML. They read attributes with fallbacks and typed conversion,
 * read attributes or child elements and add them when absent, convert between XElement and XmlNode
 * by copying one model into the other, and save a document to a string. Only AttrWithCreate and
 * ElementWithCreate change the element they are called on.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Renlerio.Core.Utility.Xml {
	public static class XLinqExt {
		public static XAttribute Attr<T>(this XElement elem, string attributeName) {
			var curAtt = elem.Attribute(XName.Get(attributeName));
			// When the attribute is missing, a detached attribute holding default(T) is returned
			// and the element stays unchanged. XAttribute rejects a null value, so a reference
			// type's default is held as "".
			return curAtt ?? new XAttribute(attributeName, (object)default(T) ?? string.Empty);
		}

		/// <summary>
		/// A missing attribute gives a detached one holding defaultValue converted to text. A null
		/// defaultValue makes the XAttribute constructor throw.
		/// </summary>
		public static XAttribute Attr<T>(this XElement elem, string attributeName, T defaultValue) {
			return elem.Attribute(XName.Get(attributeName)) ?? new XAttribute(attributeName, defaultValue);
		}

		/// <summary>
		/// Returns the stored text when the attribute is present. Otherwise it adds the attribute
		/// with defaultValue, or "" when that is null, and returns that text.
		/// </summary>
		public static string AttrWithCreate(this XElement elem, string attributeName, string defaultValue = null) {
			string retval = defaultValue ?? string.Empty;
			var curAtt = elem.Attribute(XName.Get(attributeName));
			if (curAtt == null) { elem.Add(new XAttribute(XName.Get(attributeName), retval)); } else { retval = curAtt.Value; }
			return retval;
		}

		/// <summary>
		/// Adds an empty child when none exists, so the result is then "". When several children
		/// share the name, the first one is used.
		/// </summary>
		public static string ElementWithCreate(this XElement elem, string elementName) {
			var childElem = elem.Element(elementName);
			if (childElem == null) {
				childElem = new XElement(elementName);
				elem.Add(childElem);
			}
			return childElem.Value;
		}

		/// <summary>
		/// Copies the node by writing it into a new XDocument and returns that document's root
		/// element, so edits to the result don't reach the source node.
		/// </summary>
		public static XElement GetXElement(this XmlNode node) {
			XDocument xDoc = new XDocument();
			using (XmlWriter xmlWriter = xDoc.CreateWriter()) node.WriteTo(xmlWriter);
			return xDoc.Root;
		}

		/// <summary>
		/// Copies the element by reading it into a new XmlDocument. The returned node belongs to
		/// that document, which is why the ImportAsNodeTo methods import it before use.
		/// </summary>
		public static XmlNode GetXmlNode(this XElement elem) {
			using (XmlReader xtr = elem.CreateReader()) {
				XmlDocument xdoc = new XmlDocument();
				xdoc.Load(xtr);
				return xdoc.DocumentElement;
			}
		}

		/// <summary>
		/// Imports a deep copy owned by doc without attaching it anywhere.
		/// </summary>
		public static XmlNode ImportAsNodeTo(this XElement elem, XmlDocument doc) {
			XmlNode node = GetXmlNode(elem);
			XmlNode retval = doc.ImportNode(node, true);
			return retval;
		}

		/// <summary>
		/// Imports the same way, then appends the copy as the last child of parentNode and returns
		/// it. parentNode needs an OwnerDocument, so an XmlDocument itself can't serve as the
		/// parent.
		/// </summary>
		public static XmlNode ImportAsNodeTo(this XElement elem, XmlNode parentNode) {
			XmlNode node = GetXmlNode(elem);
			XmlNode retval = parentNode.OwnerDocument.ImportNode(node, true);
			retval = parentNode.AppendChild(retval);
			return retval;
		}

		public static T GetAttrValue<T>(this XElement elem, string attributeName) {
			return GetAttrValue(elem, attributeName, default(T));
		}

		/// <summary>
		/// Converts the text with Convert.ChangeType under the invariant culture, so "1.5" reads as
		/// 1.5 for a double whatever the current culture. A present but unconvertible value throws
		/// rather than returning defaultValue.
		/// </summary>
		public static T GetAttrValue<T>(this XElement elem, string attributeName, T defaultValue) {
			var attr = elem.Attribute(XName.Get(attributeName));
			if (attr == null) return defaultValue;
			return (T)Convert.ChangeType(attr.Value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A missing attribute makes this dereference null. The overloads below return a default
		/// instead.
		/// </summary>
		public static string GetAttrValue(this XElement elem, string attributeName) {
			return elem.Attribute(XName.Get(attributeName)).Value;
		}

		public static string GetAttrValue(this XElement elem, string attributeName, string defaultValue) {
			var attr = elem.Attribute(XName.Get(attributeName));
			return attr == null ? defaultValue : attr.Value;
		}

		public static string GetAttrValue(this XElement elem, XName attributeName, string defaultValue) {
			var attr = elem.Attribute(attributeName);
			return attr == null ? defaultValue : attr.Value;
		}

		/// <summary>
		/// Unlike the generic version, text that fails DateTime.TryParse, which uses the current
		/// culture, also yields defaultValue.
		/// </summary>
		public static DateTime GetAttrValue(this XElement elem, string attributeName, DateTime defaultValue) {
			var attr = elem.Attribute(XName.Get(attributeName));
			if (attr == null) return defaultValue;

			DateTime retval;
			if (!DateTime.TryParse(attr.Value, out retval)) return defaultValue;
			return retval;
		}

		/// <summary>
		/// Non-numeric or out-of-range text, such as "3000000000", yields defaultValue instead of
		/// throwing.
		/// </summary>
		public static Int32 GetAttrValue(this XElement elem, string attributeName, Int32 defaultValue) {
			var attr = elem.Attribute(XName.Get(attributeName));
			if (attr == null) return defaultValue;

			Int32 retval;
			if (!Int32.TryParse(attr.Value, out retval)) return defaultValue;
			return retval;
		}

		/// <summary>
		/// The writer is given UTF-8 without a byte order mark. Save indents by default, and the
		/// text is read back from the writer's StringBuilder.
		/// </summary>
		public static string GetFormattedXml(this XDocument doc) {
			var sw = new StringWriterWithEncoding(new UTF8Encoding(false));
			doc.Save(sw);
			var retval = sw.GetStringBuilder().ToString();
			return retval;
		}
	}
}
