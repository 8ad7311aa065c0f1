using System;
using System.Collections.Generic;

namespace Renlerio.MSAx.Core.Sdk
{
    /// <summary>
    /// One document note entry parsed from a delimited string.
    /// </summary>
    public class ExpDocuRef
    {
        public string Name { get; set; }
        public string TypeId { get; set; }
        public string Note { get; set; }
        public string FilePath { get; set; }

        /// <summary>
        /// Description: Packages a string with the Docuref marked off at different indexes with the delimiter.  Each new item starts after the delimiter to untangle the multiple entries
        /// Example: [Name [delimiter] TypeId [delimiter] Note [delimiter] FilePath]
        /// </summary>
        /// <param name="unparsedValue">String of delimiter-separated values for the Name, TypeId, Note, and FilePath for the DocuRef</param>
        /// <param name="delimiter">The text that will every Name, TypeId, and Note field</param>
        /// <returns>Returns a list of ExpDocuRef objects marked off by the delimiter and nested values.</returns>
        public static List<ExpDocuRef> Parse(string unparsedValue, string delimiter)
        {
            List<ExpDocuRef> parsedDocuRefs = new List<ExpDocuRef>();
            try
            {
                int previous = 0;
                // With no delimiter at all, including an empty input, the loop never runs and an
                // empty list is returned.
                int current = unparsedValue.IndexOf(delimiter, previous, StringComparison.InvariantCultureIgnoreCase);
                while (current != -1)
                {
                    var expDocuRef = new ExpDocuRef();

                    expDocuRef.Name = unparsedValue.Substring(previous, current - previous);
                    previous = current = current + Math.Max(delimiter.Length, 1);

                    current = unparsedValue.IndexOf(delimiter, previous, StringComparison.InvariantCultureIgnoreCase);
                    // If a delimiter is missing here, current is -1 and the negative length makes
                    // Substring throw. That error is rethrown below as ArgumentException.
                    expDocuRef.TypeId = unparsedValue.Substring(previous, current - previous);
                    previous = current = current + Math.Max(delimiter.Length, 1);

                    current = unparsedValue.IndexOf(delimiter, previous, StringComparison.InvariantCultureIgnoreCase);
                    expDocuRef.Note = unparsedValue.Substring(previous, current - previous);
                    previous = current = current + Math.Max(delimiter.Length, 1);

                    current = unparsedValue.IndexOf(delimiter, previous, StringComparison.InvariantCultureIgnoreCase);
                    // The last entry's FilePath may run to the end of the string without a
                    // trailing delimiter. When that happens current stays -1 and the loop ends.
                    if (current == -1)
                    {
                        expDocuRef.FilePath = unparsedValue.Substring(previous);
                    }
                    else
                    {
                        expDocuRef.FilePath = unparsedValue.Substring(previous, current - previous);
                        previous = current + Math.Max(delimiter.Length, 1);
                        current = unparsedValue.IndexOf(delimiter, previous, StringComparison.InvariantCultureIgnoreCase);
                    }
                    parsedDocuRefs.Add(expDocuRef);
                }
            }
            catch (Exception ex)
            {
                // Any failure is reported with the full input, including the null-input
                // NullReferenceException, which is wrapped here as well.
                throw new ArgumentException(string.Format("Unexpected end of value or bad note format: {0}", unparsedValue), ex);
            }
            return parsedDocuRefs;
        }
    }
}
