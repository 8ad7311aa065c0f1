using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

namespace Renlerio.Common.Xml
{
	/// <summary>
	/// Applies XSLT stylesheets to XML strings. Scripts, the document() function, DTDs and external
	/// entities are all refused; extension objects come only through the argument list callback.
	/// </summary>
	public static class XmlTransformCommon
	{
		/// <summary>
		/// Transforms the XML with a stylesheet given as its text or, when the text does not start
		/// with '&lt;', as the path of a stylesheet file. The output follows the stylesheet's
		/// xsl:output settings.
		/// </summary>
		public static string TransformDirect(string xml, string xslt, Func<XsltArgumentList> getXsltArguments = null)
		{
			if (xslt == null) throw new ArgumentNullException(nameof(xslt));
			return xslt.TrimStart().StartsWith("<")
				? transform(xml, new StringReader(xslt), getXsltArguments, false)
				: Transform(xml, xslt, getXsltArguments);
		}

		/// <summary>
		/// Transforms the XML with the stylesheet file at xslFile.
		/// </summary>
		public static string Transform(string xml, string xslFile, Func<XsltArgumentList> getXsltArguments = null)
		{
			using (var reader = File.OpenText(xslFile))
				return transform(xml, reader, getXsltArguments, false);
		}

		/// <summary>
		/// Transforms the XML with the stylesheet file at xslFile into page markup: the result is
		/// written as text in the stylesheet's own output method (html for view stylesheets),
		/// declaration included only if the stylesheet asks for it.
		/// </summary>
		public static string TransformToHtml(string xml, string xslFile, Func<XsltArgumentList> getXsltArguments = null)
		{
			using (var reader = File.OpenText(xslFile))
				return transform(xml, reader, getXsltArguments, true);
		}

		private static string transform(string xml, TextReader xslt, Func<XsltArgumentList> getXsltArguments, bool html)
		{
			var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			var xsl = new XslCompiledTransform();
			using (var xslReader = XmlReader.Create(xslt, readerSettings))
				xsl.Load(xslReader, XsltSettings.Default, null);

			var args = getXsltArguments?.Invoke() ?? new XsltArgumentList();
			var output = new StringBuilder();
			using (var input = XmlReader.Create(new StringReader(xml ?? string.Empty), readerSettings))
			{
				if (html)
				{
					using (var w = new StringWriter(output))
						xsl.Transform(input, args, w);
				}
				else
				{
					var writerSettings = xsl.OutputSettings.Clone();
					writerSettings.OmitXmlDeclaration = true;
					writerSettings.ConformanceLevel = ConformanceLevel.Auto;
					using (var w = XmlWriter.Create(output, writerSettings))
						xsl.Transform(input, args, w);
				}
			}
			return output.ToString();
		}
	}
}
