/*
 * Splits an ODBC connection string into attribute and value pairs, which Parse yields lazily. Each
 * loop step reads an attribute up to '=' and then a value. The value runs up to ';', or, when it
 * starts with '{', up to a '}' that ends the string or comes before ';'. The helpers pass one
 * shared position forward through the string.
 */
using System.Collections.Generic;
using Renlerio.Common.Utility;

namespace Renlerio.Common.DataAccess.Odbc
{
    // [{]attr[}]=[{]value[}]
    public static class OdbcConnectionString
    {
        public static IEnumerable<OdbcProperty> Parse(string connectionString)
        {
            // Parse is an iterator, so this check and all of the parsing run only when the result
            // is enumerated.
            if (connectionString.IsNullOrWhitespace())
            {
                yield break;
            }
            var pos = 0;
            while (pos < connectionString.Length)
            {
                string attribute;
                pos = readAttribute(pos, connectionString, out attribute);
                string value;
                // At the end of the input the value is null, so A=1;B yields B with a null value.
                pos = readValue(pos, connectionString, out value);
                // An attribute rejected by IsNullOrWhitespace stops parsing; for example, the
                // empty attribute in A=1;=2 means only A is yielded.
                if (attribute.IsNullOrWhitespace())
                {
                    break;
                }
                yield return new OdbcProperty() { Attribute = attribute, Value = value };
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
            if (connectionString[startPos] != '{')
            {
                return readToken(startPos, connectionString, ';', out result);
            }
            return readBraceEnclosedValue(startPos, connectionString, out result);
        }

        /// <summary>
        /// Example: {a}b};C=1 gives a}b and returns the position of C, since a brace not followed
        /// by ';' stays in the value. Without a closing brace, the rest of the string is returned,
        /// including the '{'.
        /// </summary>
        private static int readBraceEnclosedValue(int startPos, string connectionString, out string result)
        {
            for (var ii = startPos; ii < connectionString.Length; ii++)
            {
                if (connectionString[ii] == '}')
                {
                    if (ii == connectionString.Length - 1)
                    {
                        result = connectionString.Substring(startPos + 1, ii - 1 - startPos);
                        return connectionString.Length;
                    }
                    if (connectionString[ii + 1] == ';')
                    {
                        result = connectionString.Substring(startPos + 1, ii - 1 - startPos);
                        return ii + 2;
                    }
                }
            }
            result = connectionString.Substring(startPos);
            return connectionString.Length;
        }

        /// <summary>
        /// Returns the index after endChar, and endChar is left out of result. When endChar is
        /// absent, the rest of the string is taken and the string length is returned.
        /// </summary>
        private static int readToken(int startPos, string connectionString, char endChar, out string result)
        {
            for (var ii = startPos; ii < connectionString.Length; ii++)
            {
                if (connectionString[ii] == endChar)
                {
                    result = connectionString.Substring(startPos, ii - startPos);
                    return ii + 1;
                }
            }
            result = connectionString.Substring(startPos);
            return connectionString.Length;
        }
    }
}
