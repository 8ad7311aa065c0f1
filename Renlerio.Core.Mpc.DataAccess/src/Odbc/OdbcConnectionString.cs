using System.Collections.Generic;

namespace Renlerio.Core.Mpc.DataAccess.Odbc
{
    /// <summary>
    /// A utility class designed to permit parsing of ODBC connection strings into name/value pairs.
    /// </summary>
    public static class OdbcConnectionString
    {
        /// <summary>
        /// Parses an ODBC connection string.
        /// </summary>
        /// <param name="connectionString">An ODBC connection string.</param>
        /// <returns>Parsed attribute/value pairs.</returns>
        public static IEnumerable<OdbcProperty> Parse(string connectionString)
        {
            // A null or whitespace-only string yields no pairs at all rather than throwing.
            if (string.IsNullOrWhiteSpace(connectionString)) yield break;

            var pos = 0;
            while (pos < connectionString.Length)
            {
                string attr;
                // Each pass reads one attribute up to '=' and then its value; both readers return
                // the index just past what they consumed, so pos only ever moves forward.
                pos = readAttribute(pos, connectionString, out attr);

                string val;
                pos = readValue(pos, connectionString, out val);

                // An empty attribute means the input no longer fits the expected shape, so parsing
                // stops here instead of yielding an empty pair; for "=x;" nothing is returned.
                if (string.IsNullOrWhiteSpace(attr))
                {
                    break; // NOTE: This is a hack, but we aren't parsing exactly to standards. Better than an infinite loop.
                }

                yield return new OdbcProperty { Attribute = attr, Value = val };

                attr = null; val = null;
            }
        }

        private static int readAttribute(int startPos, string connectionString, out string result)
        {
            return readToken(startPos, connectionString, '=', out result);
        }

        private static int readValue(int startPos, string connectionString, out string result)
        {
            if (startPos >= connectionString.Length)
            {
                result = null;
                return connectionString.Length;
            }

            // A value that starts with '{' is read as brace-enclosed so it may contain ';', as in
            // "PWD={a;b}".
            return connectionString[startPos] == '{' ? readBraceEnclosedValue(startPos, connectionString, out result) : readToken(startPos, connectionString, ';', out result);
        }

        private static int readBraceEnclosedValue(int startPos, string connectionString, out string result)
        {
            for (var a = startPos; a < connectionString.Length; a++)
            {
                // NOTE: If "{" is even allowed in a value without a "}" surrounding it, we'll have to change this.
                if (connectionString[a] == '}')
                {
                    // A closing brace ends the value only when it is last in the string or
                    // directly followed by ';'; any other '}' is kept as part of the value.
                    if (a == connectionString.Length - 1)
                    {
                        // The result drops both braces: for "{abc}" starting at 0 with a = 4,
                        // Substring(1, 3) gives "abc".
                        result = connectionString.Substring(startPos + 1, a - 1 - startPos);
                        return connectionString.Length;
                    }

                    if (connectionString[a + 1] == ';')
                    {
                        result = connectionString.Substring(startPos + 1, a - 1 - startPos);
                        return a + 2;
                    }
                }
            }

            // With no terminating brace the rest of the string is returned with its opening '{'
            // still in place.
            result = connectionString.Substring(startPos);
            return connectionString.Length;
        }

        private static int readToken(int startPos, string connectionString, char endChar, out string result)
        {
            for (var a = startPos; a < connectionString.Length; a++)
            {
                if (connectionString[a] == endChar)
                {
                    result = connectionString.Substring(startPos, a - startPos);
                    return a + 1;
                }
            }

            // With no terminator the token runs to the end, so the last pair needs no trailing
            // ';'.
            result = connectionString.Substring(startPos);
            return connectionString.Length;
        }
    }
}
