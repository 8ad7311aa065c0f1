/*
 * Builds JavaScript string content in a StringBuilder that the caller may supply and share, and
 * exposes it as a TextWriter so other rendering code can write into it. The Write overrides append
 * text raw, while the quoted and attribute helpers pass values through EscapeString first.
 * EscapeStringForEmbeddingInJavascriptString escapes a second level, for text that will itself sit
 * inside a JavaScript string literal.
 */
using System;
using System.IO;
using System.Text;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	internal sealed class JavascriptStringWriter : TextWriter
	{
		readonly StringBuilder _sb;

		public JavascriptStringWriter()
			: this(new StringBuilder())
		{
		}

		public JavascriptStringWriter(StringBuilder sb)
		{
            if (sb == null) throw new ArgumentNullException("sb", "StringBuilder cannot be null.");
			_sb = sb;
		}

		/// <summary>
		/// Writes backslash-escaped quotes around the escaped text, so ab becomes \"ab\" and can
		/// sit inside a double-quoted JavaScript string. Null text appends nothing between the
		/// quotes.
		/// </summary>
		public void WriteQuotedText(string text)
		{
			_sb.Append(@"\""");
            _sb.Append(EscapeString(text));
			_sb.Append(@"\""");
		}

		public void WriteQuotedValuePair(string attribute, string value)
		{
			_sb.Append(attribute);
			_sb.Append(@"=\""");
            _sb.Append(EscapeString(value));
			_sb.Append(@"\""");
		}

        public void WriteSingleQuotedValuePair(string attribute, string value)
        {
            _sb.Append(attribute);
            _sb.Append(@"='");
            _sb.Append(EscapeString(value));
            _sb.Append(@"'");
        }

        /// <summary>
        /// Unlike WriteSingleQuotedValuePair, this appends value exactly as given, with no
        /// escaping.
        /// </summary>
        public void WriteSingleQuotedValuePairRaw(string attribute, string value)
        {
            _sb.Append(attribute);
            _sb.Append(@"='");
            _sb.Append(value);
            _sb.Append(@"'");
        }

		public override void Write(char value)
		{
			_sb.Append(value);
		}

		public override void Write(string value)
		{
			_sb.Append(value);
		}

		public override void Write(char[] buffer, int index, int count)
		{
			_sb.Append(buffer, index, count);
		}

		public override string ToString()
		{
			return _sb.ToString();
		}

		public override Encoding Encoding
		{
			get { return Encoding.UTF8; }
		}

        /// <summary>
        /// Escapes one level: a newline becomes the two characters \n, and a"b becomes a\"b. Other
        /// characters are copied unchanged, and null returns null.
        /// </summary>
        public static string EscapeString(string value)
        {
            if (value == null) return null;

            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
	            switch (c)
	            {
                    case '\n' : { sb.Append(@"\n"); break; }
                    case '\r' : { sb.Append(@"\r"); break; }
                    case '\t' : { sb.Append(@"\t"); break; }
                    case '\\' : { sb.Append(@"\\"); break; }
                    case '"' : { sb.Append(@"\"""); break; }
                    default : { sb.Append(c); break; }
	            }
            }
			return sb.ToString();
        }

        /// <summary>
        /// Doubles each escape so that it survives one more parse: a newline becomes \\n. With
        /// quoteChar '"', a'b becomes a\'b and a"b becomes a\\\"b. With quoteChar '\'', those two
        /// results swap.
        /// </summary>
        public static string EscapeStringForEmbeddingInJavascriptString(string value, char quoteChar)
        {
            if (value == null) return null;

            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
	            switch (c)
	            {
                    case '\n' : { sb.Append(@"\\n"); break; }
                    case '\r' : { sb.Append(@"\\r"); break; }
                    case '\t' : { sb.Append(@"\\t"); break; }
                    case '\\' : { sb.Append(@"\\\\"); break; }
                    case '"' : { sb.Append('\'' == quoteChar ? @"\""" : @"\\\"""); break; }
                    case '\'' : { sb.Append('"' == quoteChar ? @"\'" : @"\\\'"); break; }
                    default : { sb.Append(c); break; }
	            }
            }
			return sb.ToString();
        }
	}
}
