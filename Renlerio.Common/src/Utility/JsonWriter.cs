/*
 * Builds the text of one flat JSON object in a StringBuilder. The constructor writes the opening
 * brace, and each WriteProperty writes its own separator, quoted name and value. The _hasProp flag
 * is shared by these calls and decides when a comma is needed. ToString appends the closing brace
 * and returns the whole text. The TextWriter Write overrides append raw text with no quoting or
 * separators, so they sit outside that comma logic.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Renlerio.Core.Utility
{
    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these members instead of into them.
    /// </summary>
    [DebuggerStepThrough]
    public sealed class JsonWriter : TextWriter
    {
        /// <summary>
        /// Receives all the output. A builder passed in by the caller keeps any text it already
        /// holds, and the object text is appended after it.
        /// </summary>
        private readonly StringBuilder _sb;
        /// <summary>
        /// Each WriteProperty sets this after writing its value, so writePropName puts a comma
        /// before every property except the first.
        /// </summary>
        private bool _hasProp = false;

        /// <summary>
        /// Initializes a new instance with the default <see cref="StringBuilder"/>.
        /// </summary>
        public JsonWriter() : this(new StringBuilder()) { }
        
        /// <summary>
        /// Initializes a new instance with the provided <see cref="StringBuilder"/>.
        /// </summary>
        public JsonWriter(StringBuilder sb)
        {
            if(null == sb)
                throw new ArgumentNullException(nameof(sb), "StringBuilder cannot be null.");
            _sb = sb;
            // The opening brace is written here so properties can be appended straight away;
            // ToString supplies the matching close.
            _sb.Append('{');
        }

        public override string ToString()
        {
            // Each call appends another '}' to the same builder, so call it once, after the last
            // property; a second call returns text ending in two braces.
            _sb.Append('}');
            return _sb.ToString();
        }
        
        public override Encoding Encoding { get { return Encoding.UTF32; } }
        
        /// <summary>
        /// Appends raw text with no quoting or escaping and leaves _hasProp alone, so a following
        /// WriteProperty decides on a comma only from earlier properties.
        /// </summary>
        public override void Write(char value)
        {
            _sb.Append(value);
        }
        
        public override void Write(string value)
        {
            _sb.Append(value);
        }

        private void writePropName(string propertyName)
        {
            // The name is appended as given, without EscapeString, so any quote or backslash in it
            // reaches the output unchanged.
            if(string.IsNullOrEmpty(propertyName))
                throw new ArgumentException("Invalid property name; cannot be EMPTY or NULL.");
            if(_hasProp)
                _sb.Append(',');
            _sb.Append("\"");
            _sb.Append(propertyName);
            _sb.Append("\":");
        }

        /// <summary>
        /// Writes property/value pair.
        /// </summary>
        public void WriteProperty(string propertyName, bool value)
        {
            writePropName(propertyName);
            _sb.Append(value ? "true" : "false");
            _hasProp = true;
        }
        /// <summary>
        /// Writes property/value pair.
        /// </summary>
        public void WriteProperty(string propertyName, int value)
        {
            writePropName(propertyName);
            _sb.Append(value);
            _hasProp = true;
        }
        /// <summary>
        /// Writes property/value pair.
        /// </summary>
        public void WriteProperty(string propertyName, double value)
        {
            writePropName(propertyName);
            // Formats with the invariant culture; NaN and infinity have no JSON form and are
            // written as null.
            if(double.IsNaN(value) || double.IsInfinity(value))
                _sb.Append("null");
            else
                _sb.Append(value.ToString(CultureInfo.InvariantCulture));
            _hasProp = true;
        }
        /// <summary>
        /// Writes property/value pair.
        /// </summary>
        public void WriteProperty(string propertyName, char value)
        {
            writePropName(propertyName);
            // The NUL character is written as JSON null rather than as a one-character string.
            if(0 == value)
                _sb.Append("null");
            else {
                _sb.Append("\"");
                _sb.Append(EscapeString(value.ToString()));
                _sb.Append("\"");
            }
            _hasProp = true;
        }
        /// <summary>
        /// Writes property/value pair.
        /// </summary>
        public void WriteProperty(string propertyName, string value)
        {
            writePropName(propertyName);
            if(null == value)
                _sb.Append("null");
            else {
                _sb.Append("\"");
                _sb.Append(EscapeString(value));
                _sb.Append("\"");
            }
            _hasProp = true;
        }

        /// <summary>
        /// Escape a .NET formatted <see cref="string"/> value for JSON.
        /// </summary>
        /// <seealso href="http://www.json.org"/>
        public static string EscapeString(string value)
        {
            // Null comes back as null. The string overload of WriteProperty handles null itself
            // before it would call this.
            if(null == value)
                return null;
            var sb = new StringBuilder(value.Length);
            foreach(var c in value)
            {
                switch(c)
                {
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    //SPEC: \v does not exist
                    //SPEC: \/ not needed according to spec ... 
                    case '\v': sb.Append("\\u000b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\b': sb.Append("\\b"); break;
                    default:
                        if(c < 0x20)
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
