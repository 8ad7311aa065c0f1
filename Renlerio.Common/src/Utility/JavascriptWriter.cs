using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Utility
{
    /// <summary>
    /// Provides client-side Javascript code generation functionality to help alleviate mixing C# and JavaScript code. This class cannot be inherited.
    /// <para>This call does NOT perform any validation or error-checking. For example, if no opening quotation mark is written, but a closing
    /// one is written, the inline script will end up messed up.</para>
    /// </summary>
    [DebuggerStepThrough]
    public sealed class JavascriptWriter : TextWriter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JavascriptWriter"/> class.
        /// </summary>
        public JavascriptWriter() : this(new StringBuilder()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="JavascriptWriter"/> class.
        /// </summary>
        /// <param name="sb">The instance of a <see cref="StringBuilder"/> to be used as the backing store, and into which the inline script will build.</param>
        /// <exception cref="ArgumentNullException">The 'sb' instance of <see cref="StringBuilder"/> is null.</exception>
        public JavascriptWriter(StringBuilder sb)
        {
            // The given builder is kept and appended to directly, so text the caller has already
            // put in it stays at the front of the output.
            if (sb == null) throw new ArgumentNullException("sb", "StringBuilder cannot be null.");
            this._sb = sb;
        }
        /// <summary>
        /// Declares a Javascript variable and initializes it with the specified array value. If the array is of type <see cref="string"/>, each element is quoted before
        /// being placed in the generated array declaration.
        /// </summary>
        /// <param name="variableName">The name of the variable to declare.</param>
        /// <param name="values">The values with which to initialize the variable.</param>
        /// <exception cref="ArgumentNullException">Occurs when the value for either the <paramref name="variableName" /> or <paramref name="values" /> parameter is null.</exception>
        /// <example>
        /// <para>A call such as:</para>
        /// <para>WriteArrayDeclaration("dow", new string[] { "Sunday", "Monday", "Tuesday" })</para>
        /// <para>will result in the execution of:</para>
        /// <para>JavascriptWriter.WriteArrayDeclaration("dow", new string[] { "Sunday", "Monday", "Tuesday" });</para>
        /// 
        /// <para>which produces an output such as:</para>
        /// <para>var dow=["Sunday", "Monday", "Tuesday"];</para>
        /// </example>
        public void WriteArrayDeclaration(string variableName, string[] values)
        {
            if (variableName == null) throw new ArgumentNullException("variableName");
            if (values == null) throw new ArgumentNullException("values");

            _sb.Append("var ");
            _sb.Append(variableName);
            _sb.Append("=");
            this.WriteArray(values);
            _sb.Append(';');
            _sb.Append(EOL);
        }
        /// <summary>
        /// Declares a Javascript variable and initializes it with the specified array value.
        /// </summary>
        /// <param name="variableName">The name of the variable to declare.</param>
        /// <param name="values">The values with which to initialize the variable.</param>
        /// <exception cref="ArgumentNullException">Occurs when the value for either the <paramref name="variableName" /> or <paramref name="values" /> parameter is null.</exception>
        /// <example>
        /// <para>A call such as:</para>
        /// <para>WriteRawArrayDeclaration("dow", new string[] { "Sunday", "Monday", "Tuesday" })</para>
        /// <para>will result in the execution of:</para>
        /// <para>JavascriptWriter.WriteRawArrayDeclaration("dow", new string[] { "Sunday", "Monday", "Tuesday" });</para>
        /// 
        /// <para>which produces an output such as:</para>
        /// <para>var dow=[Sunday, Monday, Tuesday];</para>
        /// </example>
        public void WriteRawArrayDeclaration(string variableName, string[] values)
        {
            if (variableName == null) throw new ArgumentNullException("variableName");
            if (values == null) throw new ArgumentNullException("values");

            _sb.Append("var ");
            _sb.Append(variableName);
            _sb.Append("=");
            this.WriteArrayRaw(values);
            _sb.Append(';');
            _sb.Append(EOL);
        }
        /// <summary>
        /// Gets the Javascript code for declaring a variable and initializing it with the specified array value. If the array is of type <see cref="string"/>, each element is quoted before
        /// being placed in the generated array declaration.
        /// </summary>
        /// <param name="variableName">The name of the variable to declare.</param>
        /// <param name="values">The values with which to initialize the variable.</param>
        /// <returns>A string containing the scripting code.</returns>
        /// <exception cref="ArgumentNullException">Occurs when the value for either the <paramref name="variableName" /> or <paramref name="values" /> parameter is null.</exception>
        /// <example>
        /// <para>A call such as:</para>
        /// <para>string s = GetArrayDeclaration("dow", new string[]{ "Sunday", "Monday", "Tuesday" });</para>
        /// 
        /// <para>The value of s after the code is executed is:</para>
        /// <para>var dow=["Sunday", "Monday", "Tuesday"];</para>
        /// </example>
        public static string GetArrayDeclaration(string variableName, string[] values)
        {
            if (variableName == null) throw new ArgumentNullException("variableName");
            if (values == null) throw new ArgumentNullException("values");

            // A new writer is created for each call, so the static helpers never share any output.
            using (JavascriptWriter jsw = new JavascriptWriter())
            {
                jsw.WriteArrayDeclaration(variableName, values);
                return jsw.ToString();
            }
        }
        /// <summary>
        /// Declares a multi-dimensional Javascript variable and initializes it with the specified array value. Each element is quoted before being placed in the resulting script.
        /// </summary>
        /// <param name="variableName">The name of the variable to declare.</param>
        /// <param name="values">A multi-dimensional string array of values with which to initialize the variable.</param>
        /// <exception cref="ArgumentNullException">Occurs when the value for either the <paramref name="variableName" /> or <paramref name="values" /> parameter is null.</exception>
        /// <example>
        /// <para>The following C# code:</para>
        /// <code>
        /// <para>string[,] dowmon = { { "0", "Sunday" }, { "0", "Monday" }, { "0", "Tuesday" }, { "0", "Wednesday" }, { "0", "Thursday" }, { "0", "Friday" }, { "0", "Saturday" } };</para>
        /// <para>WriteMultiDimensionalArrayDeclaration("MethodTypes", dowmon);</para>
        /// </code>
        /// 
        /// <para>produces the following output:</para>
        /// 
        /// <code>
        /// <para>var MethodTypes=[["0", "Sunday"],["0", "Monday"],["0", "Tuesday"],["0", "Wednesday"],["0", "Thursday"],["0", "Friday"],["0", "Saturday"]];</para>
        /// </code>
        /// </example>
        public void WriteMultiDimensionalArrayDeclaration(string variableName, string[,] values)
        {
            if (variableName == null) throw new ArgumentNullException("variableName");
            if (values == null) throw new ArgumentNullException("values");

            _sb.Append("var ");
            _sb.Append(variableName);
            _sb.Append("=");
            this.WriteMultiDimensionalArray(values);
            _sb.Append(';');
            _sb.Append(EOL);
        }
        /// <summary>
        /// Gets the Javascript code for declaring a multi-dimensional variable and initializing it with the specified array value. Each element is quoted before being placed in the resulting script.
        /// </summary>
        /// <param name="variableName">The name of the variable to declare.</param>
        /// <param name="values">A multi-dimensional string array of values with which to initialize the variable.</param>
        /// <returns>A string containing the scripting code.</returns>
        /// <exception cref="ArgumentNullException">Occurs when the value for either the <paramref name="variableName" /> or <paramref name="values" /> parameter is null.</exception>
        /// <example>
        /// The following C# code:
        /// <code>
        /// <para>string[,] dowmon = { { "0", "Sunday" }, { "0", "Monday" }, { "0", "Tuesday" }, { "0", "Wednesday" }, { "0", "Thursday" }, { "0", "Friday" }, { "0", "Saturday" } };</para>
        /// <para>string s = GetMultiDimensionalArrayDeclaration("MethodTypes", dowmon);</para>
        /// </code>
        /// 
        /// The value of s after the code is executed is:
        /// 
        /// <code>
        /// <para>var MethodTypes=[["0", "Sunday"],["0", "Monday"],["0", "Tuesday"],["0", "Wednesday"],["0", "Thursday"],["0", "Friday"],["0", "Saturday"]];</para>
        /// </code>
        /// </example>
        public static string GetMultiDimensionalArrayDeclaration(string variableName, string[,] values)
        {
            if (variableName == null) throw new ArgumentNullException("variableName");
            if (values == null) throw new ArgumentNullException("values");

            using (JavascriptWriter jsw = new JavascriptWriter())
            {
                jsw.WriteMultiDimensionalArrayDeclaration(variableName, values);
                return jsw.ToString();
            }
        }
        /// <summary>
        /// Declares a Javascript variables as a multi-dimensional array of arrays. Each element is quoted before being placed in the resulting script.
        /// </summary>
        /// <param name="variableName">The name of the variable to declare.</param>
        /// <param name="values">A complex array of values.</param>
        /// <exception cref="ArgumentNullException">Occurs when the value for either the <paramref name="variableName" /> or <paramref name="values" /> parameter is null.</exception>
        public void WriteComplexArrayDeclaration(string variableName, List<string[]> values)
        {
            if (variableName == null) throw new ArgumentNullException("variableName");
            if (values == null) throw new ArgumentNullException("values");

            _sb.Append("var ");
            _sb.Append(variableName);
            _sb.Append("=");
            this.WriteComplexArray(values);
            _sb.Append(';');
            _sb.Append(EOL);
        }
        /// <summary>
        /// Writes the code to declare a variable and assign it a value. If <paramref name="quoteValue" /> is true, the value will be enclosed in double quotes. If value is null, then
        /// "null" is written without quotes.
        /// </summary>
        /// <param name="variableName">The name of the variable to declare.</param>
        /// <param name="value">The value to which it is initialized.</param>
        /// <param name="quoteValue">true to enclose the value in double quotes; false if no delimiters are needed.</param>
        public void WriteVariableAssignment(string variableName, string value, bool quoteValue)
        {
            _sb.Append("var ");
            _sb.Append(variableName);
            _sb.Append("=");

            if (value == null)
                _sb.Append("null");
            else if (quoteValue)
            {
                // As in WriteQuotedText, the value is passed through EscapeString before it is put
                // between quotes.
                _sb.Append("\"");
                _sb.Append(EscapeString(value));
                _sb.Append("\"");
            }
            else
                _sb.Append(value);

            // Only a semicolon is written here, with no line break, whereas the array declarations
            // end with ";\r\n".
            WriteEndOfLine();
        }
        /// <summary>
        /// Writes text to inline script, and encloses it within double quotes. If the text is null, then "null" is written without quotes.
        /// </summary>
        /// <param name="text">The text to be enclosed within double quotes then written.</param>
        public void WriteQuotedText(string text)
        {
            if (text == null)
                _sb.Append("null");
            else
            {
                _sb.Append("\"");
                // Escaping keeps a quote or line break inside the text from ending the string
                // literal early; for example a"b is written as "a\"b".
                _sb.Append(EscapeString(text));
                _sb.Append("\"");
            }
        }
        /// <summary>
        /// Takes the input text and returns it enclosed within double quotes. If the text is null, then "null" is written without quotes.
        /// </summary>
        /// <param name="text">The text to be enclosed within double quotes.</param>
        /// <returns>The quoted text.</returns>
        public static string GetQuotedText(string text)
        {
            if (text == null) return "null";
            return "\"" + EscapeString(text) + "\"";
        }
        /// <summary>
        /// Initiates the creation of an inlined Javascript array without quoting its elements.
        /// </summary>
        /// <param name="values">The values with which to initialize the array.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="values" /> parameter is null.</exception>
        /// <example>
        /// <para>A call such as:</para>
        /// <para>WriteArrayRaw(new string[] { "Sunday", "Monday", "Tuesday" })</para>
        /// 
        /// <para>will result in:</para>
        /// <para>[Sunday, Monday, Tuesday]</para>
        /// </example>
        public void WriteArrayRaw(string[] values)
        {
            if (values == null) throw new ArgumentNullException("values");

            this.Write("[");
            // The guard keeps an empty array from reading values[-1]; an empty input writes just
            // "[]".
            if (values.Length > 0)
            {
                for (int i = 0; i < values.Length - 1; i++)
                {
                    // Elements are written as given, with no quoting or escaping, so each one must
                    // already be a valid JavaScript expression.
                    this.Write(values[i]);
                    this.Write(", ");
                }
                // The last element is written apart from the loop so that no ", " follows it.
                this.Write(values[values.Length - 1]);
            }
            this.Write("]");
        }
        /// <summary>
        /// Initiates the creation of an inlined Javascript array.
        /// </summary>
        /// <param name="values">The values with which to initialize the array.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="values" /> parameter is null.</exception>
        /// <example>
        /// <para>A call such as:</para>
        /// <para>WriteArray(new string[] { "Sunday", "Monday", "Tuesday" })</para>
        /// 
        /// <para>will result in:</para>
        /// <para>["Sunday", "Monday", "Tuesday"]</para>
        /// </example>
        public void WriteArray(string[] values)
        {
            if (values == null) throw new ArgumentNullException("values");

            this.Write("[");
            // The guard keeps an empty array from reading values[-1]; an empty input writes just
            // "[]".
            if (values.Length > 0)
            {
                for (int i = 0; i < values.Length - 1; i++)
                {
                    this.WriteQuotedText(values[i]);
                    this.Write(", ");
                }
                // The last element is written apart from the loop so that no ", " follows it; null
                // elements come out as the bare word null.
                this.WriteQuotedText(values[values.Length - 1]);
            }
            this.Write("]");
        }
        /// <summary>
        /// Gets a string representing an inlined Javascript quoted array initialized with the specified values.
        /// </summary>
        /// <param name="values">The values to initialize to each array element.</param>
        /// <returns>The constructed array.</returns>
        /// <example>
        /// <para>The following call:</para>
        /// <para>GetArray(new string[] { "Sunday", "Monday", "Tuesday" })</para>
        /// <para>results in the following string:</para>
        /// <para>["Sunday", "Monday", "Tuesday"]</para>
        /// </example>
        public static string GetArray(string[] values)
        {
            if (values == null) throw new ArgumentNullException("values");

            using (JavascriptWriter jsw = new JavascriptWriter())
            {
                jsw.WriteArray(values);
                return jsw.ToString();
            }
        }
        /// <summary>
        /// Gets a string representing an inlined Javascript unquoted array initialized with the specified values.
        /// </summary>
        /// <param name="values">The values to initialize to each array element.</param>
        /// <returns>The constructed array.</returns>
        /// <example>
        /// <para>The following call:</para>
        /// <para>GetArrayRaw(new string[] { "Sunday", "Monday", "Tuesday" })</para>
        /// <para>results in the following string:</para>
        /// <para>[Sunday, Monday, Tuesday]</para>
        /// </example>
        public static string GetArrayRaw(string[] values)
        {
            if (values == null) throw new ArgumentNullException("values");

            using (JavascriptWriter jsw = new JavascriptWriter())
            {
                jsw.WriteArrayRaw(values);
                return jsw.ToString();
            }
        }
        /// <summary>
        /// Initiates instantiation of a Javascript array and initializes it with an array of arrays. Both values and sub-array values are quoted before being placed in the constructed array.
        /// </summary>
        /// <param name="values">The values used to initialize the array.</param>
        /// <returns>A string containing the scripting code.</returns>
        /// <exception cref="ArgumentNullException">Occurs when the value for the <paramref name="values" /> parameter is null.</exception>
        /// <example>
        /// <para>The following C# code:</para>
        /// <code>
        /// <para>List&lt;string[]&gt; values = new List&lt;string[]&gt;();</para>
        /// <para>values.Add(new string[] { "Sunday", "Monday", "Tuesday", "Wednesday" });</para>
        /// <para>values.Add(new string[] { "Thursday", "Friday", "Saturday" });</para>
        /// <para>values.Add(new string[] { "a", "b", "c" });</para>
        /// 
        /// <para>Response.Write(GetComplexArray(values));</para>
        /// </code>
        /// 
        /// <para>produces the following output:</para>
        /// 
        /// <para>[["Sunday", "Monday", "Tuesday", "Wednesday"],</para>
        ///    <para>["Thursday", "Friday", "Saturday"],</para>
        ///    <para>["a", "b", "c"]]</para>
        /// </example>
        public static string GetComplexArray(List<string[]> values)
        {
            if (values == null) throw new ArgumentNullException("values");

            using (JavascriptWriter jsw = new JavascriptWriter())
            {
                jsw.WriteComplexArray(values);
                return jsw.ToString();
            }
        }
        /// <summary>
        /// Initiates instantiation of a Javascript array and initializes it with the specified values. Each element of the array is quoted before being placed in the constructed array.
        /// </summary>
        /// <param name="values">The values used to initialize the array.</param>
        /// <exception cref="ArgumentNullException">Occurs when the value for the <paramref name="values" /> parameter is null.</exception>
        /// <example>
        /// <para>The following C# code:</para>
        /// <code>
        /// <para>string[,] values = new string[,] { { "Sunday", "Monday", "Tuesday" }, { "Thursday", "Friday", "Saturday" }, { "a", "b", "c" } };</para>
        /// 
        /// <para>WriteMultiDimensionalArray(values);</para>
        /// </code>
        /// 
        /// <para>produces the following output:</para>
        /// 
        /// <para>[["Sunday", "Monday", "Tuesday"],["Thursday", "Friday", "Saturday"],["a", "b", "c"]]</para>
        /// </example>
        public void WriteMultiDimensionalArray(string[,] values)
        {
            if (values == null) throw new ArgumentNullException("values");

            int upper = values.GetUpperBound(0);

            this.Write("[");
            // An array with zero rows has an upper bound of -1, so the loop is skipped and only
            // "[]" is written.
            for (int arrayIndex = 0; arrayIndex <= upper; arrayIndex++)
            {
                this.Write("[");
                // Each row writes every column but the last followed by a separator, then the last
                // column alone; GetUpperBound(1) is the last column index, so a 3-column array
                // loops for 0 and 1 and then writes column 2.
                for (int dimension = 0; dimension < values.GetUpperBound(1); dimension++)
                {
                    this.WriteQuotedText(values[arrayIndex, dimension]);
                    this.Write(", ");
                }
                this.WriteQuotedText(values[arrayIndex, values.GetUpperBound(1)]);
                this.Write("]");

                // The comma between rows has no trailing space, unlike the ", " between elements,
                // so rows read as [...],[...].
                if (arrayIndex < upper)
                    this.Write(",");
            }
            this.Write("]");
        }
        /// <summary>
        /// Initiates instantiation of a Javascript array and initializes it with the specified values. Each element of the array is quoted before being placed in the constructed array.
        /// </summary>
        /// <param name="values">The values used to initialize the array.</param>
        /// <exception cref="ArgumentNullException">Occurs when the value for the <paramref name="values" /> parameter is null.</exception>
        /// <example>
        /// <para>The following C# code:</para>
        /// <code>
        /// <para>List&lt;Pair&lt;string&gt;&gt; values = new List&lt;Pair&lt;string&gt;&gt;();</para>
        /// <para>values.Add(new Pair&lt;string&gt;("alpha", "1.0"));</para>
        /// <para>values.Add(new Pair&lt;string&gt;("beta", "2.0"));</para>
        /// 
        /// <para>WriteMultiDimensionalArray(values);</para>
        /// </code>
        /// 
        /// <para>produces the following output:</para>
        /// 
        /// <para>[["alpha","1.0"],["beta","2.0"]]</para>
        /// </example>
        public void WriteMultiDimensionalArray(IEnumerable<Pair<string>> values)
        {
            if (values == null) throw new ArgumentNullException("values");

            // Joining rows with "],[" leaves the outer brackets of the first and last row to the
            // code below; two pairs give "alpha","1.0"],["beta","2.0" before they are wrapped.
            DelimitedString sb = new DelimitedString("],[");

            foreach (Pair<string> row in values)
            {
                // Each pair is joined by a bare comma with no space, unlike WriteArray, which puts
                // ", " between elements.
                sb.Append(GetQuotedText(row.First) + ',' + GetQuotedText(row.Second));
            }

            this.Write("[");
            // The inner brackets are written only when at least one row was added; otherwise the
            // result is "[]" rather than "[[]]".
            if (sb.Length > 0)
            {
                // If it is empty, that implies there are no rows.
                this.Write("[");
                this.Write(sb.ToString());
                this.Write("]");
            }
            this.Write("]");
        }
        /// <summary>
        /// Helper method for generating arrays of arrays (think dynamic object if you like) and formatting as needed for JavaScript.
        /// </summary>
        /// <param name="valueSet">The value set to output as JS.</param>
        public void WriteComplexArray(List<string[]> valueSet)
        {
            if (valueSet == null) throw new ArgumentNullException("valueSet");

            // write array declaration
            _sb.Append("[");
            // Sub-arrays are separated by ", "; a null entry in the list makes WriteArray throw
            // ArgumentNullException.
            for (int i = 0; i < valueSet.Count; i++)
            {
                WriteArray(valueSet[i]);
                if (i < valueSet.Count - 1)
                {
                    _sb.Append(", ");
                }
            }
            _sb.Append("]");
        }
        /// <summary>
        /// Gets the Javascript code for instantiating an array and initializing it to the specified values. Each element of the array is quoted before being placed in the constructed array.
        /// </summary>
        /// <param name="values">The values used to initialize the array.</param>
        /// <returns>A string containing the scripting code.</returns>
        /// <exception cref="ArgumentNullException">Occurs when the value for the <paramref name="values" /> parameter is null.</exception>
        /// <example>
        /// <para>The following C# code:</para>
        /// <code>
        /// <para>string[,] values = new string[,] { { "Sunday", "Monday", "Tuesday" }, { "Thursday", "Friday", "Saturday" }, { "a", "b", "c" } };</para>
        /// <para>string script = GetMultiDimensionalArray(values);</para>
        /// </code>
        /// 
        /// <para>After execution, script will have the value:</para>
        /// 
        /// <para>[["Sunday", "Monday", "Tuesday"],["Thursday", "Friday", "Saturday"],["a", "b", "c"]]</para>
        /// </example>
        public static string GetMultiDimensionalArray(string[,] values)
        {
            if (values == null) throw new ArgumentNullException("values");

            using (JavascriptWriter jsw = new JavascriptWriter())
            {
                jsw.WriteMultiDimensionalArray(values);
                return jsw.ToString();
            }
        }
        /// <summary>
        /// Generates a multi-dimensional array in string from a collection of Pairs.
        /// </summary>
        /// <param name="values">The values used to initialize the array.</param>
        public static string GetMultiDimensionalArray(IEnumerable<Pair<string>> values)
        {
            if (values == null) throw new ArgumentNullException("values");

            using (JavascriptWriter jsw = new JavascriptWriter())
            {
                jsw.WriteMultiDimensionalArray(values);
                return jsw.ToString();
            }
        }
        /// <summary>
        /// Writes a character to the underlying stream. This method overrides <see cref="TextWriter.Write(char)" />.
        /// </summary>
        /// <param name="value">The character to write.</param>
        public override void Write(char value)
        {
            _sb.Append(value);
        }
        /// <summary>
        /// Writes a string. This method overrides <see cref="TextWriter.Write(string)" />.
        /// </summary>
        /// <param name="value">The string to write. If value is null, nothing is written.</param>
        public override void Write(string value)
        {
            _sb.Append(value);
        }
        /// <summary>
        /// Writes a subarray of characters to the text string or stream. This method overrides <see cref="TextWriter.Write(char[], int, int)" />.
        /// </summary>
        /// <param name="buffer">The character array to write data from.</param>
        /// <param name="index">The zero-based index into <paramref name="buffer" /> at which to begin reading characters to write.</param>
        /// <param name="count">The number of characters to read from <paramref name="buffer" />.</param>
        /// <exception cref="ArgumentOutOfRangeException">The buffer length minus <paramref name="index" /> is less than <paramref name="count" />.</exception>
        /// <exception cref="ArgumentNullException">The <paramref name="buffer" /> parameter is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="index" /> plus <paramref name="count" /> is greater than the buffer length.</exception>
        public override void Write(char[] buffer, int index, int count)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            // Range checks on index and count are left to StringBuilder.Append.
            _sb.Append(buffer, index, count);
        }
        /// <summary>
        /// Writes a semi-colon character at the end of the Javascript statement. Use this only when writing to an inline script.
        /// </summary>
        public void WriteEndOfLine()
        {
            _sb.Append(';');
        }
        /// <summary>
        /// Returns a string of the string currently represented by this <see cref="JavascriptWriter"/> instance.
        /// </summary>
        /// <returns>A string representing all written text in this instance.</returns>
        public override string ToString()
        {
            return _sb.ToString();
        }
        /// <summary>
        /// Gets the character encoding in which the output is written. This property overrides <see cref="TextWriter.Encoding" />.
        /// </summary>
        public override Encoding Encoding
        {
            // UTF-8 is only reported; the text stays in a .NET string and is never encoded by this
            // class.
            get { return Encoding.UTF8; }
        }
        /// <summary>
        /// Takes any input string and replace occurrences of characters that would generate a token error in JavaScript parsing.
        /// For example, [\n\r\t"'] would be replaced in the following manner: [\\n\\r\\t\"'].
        /// </summary>
        /// <param name="value">The value to be escaped for JavaScript code.</param>
        /// <returns>The escaped string that can be directly used in a JavaScript program.</returns>
        public static string EscapeString(string value)
        {
            // Null goes back out as null, so that callers such as WriteQuotedText can decide how
            // to show it.
            if (value == null)
                return null;

            // The length of the input is only a starting capacity; escaped characters make the
            // result longer.
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                // Only newline, carriage return, tab, backslash and double quote are replaced; the
                // single quote and all other characters pass through unchanged, so the output is
                // meant for double-quoted literals.
                switch (c)
                {
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    // The backslash has to be doubled so that an escape sequence already present
                    // in the input stays literal text.
                    case '\\':
                        sb.Append(@"\\");
                        break;
                    case '\"':
                        sb.Append("\\\"");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }

            return sb.ToString();
        }

        #region Private & Protected Members
        private readonly StringBuilder _sb;
        /// <summary>
        /// The end-of-line character used in Javascript.
        /// </summary>
        public const char EndOfLineChar = ';';
        /// <summary>
        /// Declaration methods end each statement with this line break after the semicolon.
        /// </summary>
        const string EOL = "\r\n";

        #endregion
    }
}
