/*
 * Collects column names for the field list of a SQL statement. Add runs each name through the
 * Reg.SqlIdentifier pattern and rebuilds it from the captured parts, each part bracketed and
 * joined with dots. A name with no match is rejected, Add returns false and nothing is stored.
 * AddWithoutSanitizing stores text unchanged. Build joins the stored names with ", ".
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Renlerio.Core.Utility.RegexLib.Common;

namespace Renlerio.Core.Mpc.DataAccess
{
    public sealed class FieldNameList : ListBase
    {
        public bool Add(string item)
        {
            string result;
            bool clean = trySanitize(item, out result);
            if (clean)
                AddImpl(result);
            return clean;
        }

        public void AddWithoutSanitizing(string item)
        {
            AddImpl(item);
        }

        /// <summary>
        /// The result of each Add is ignored, so names that do not match are skipped without
        /// notice.
        /// </summary>
        public void AddMultiple(params string[] items)
        {
            foreach (string item in items)
                Add(item);
        }

        /// <summary>
        /// Walks every capture of every group after group 0, across all matches. A part that
        /// already starts with '[' is kept as is; any other part is wrapped in brackets. Parts
        /// captured as dbo and Name come out as [dbo].[Name].
        /// </summary>
        private bool trySanitize(string value, out string result)
        {
            // Regex.Matches throws ArgumentNullException for a null value, so a null name fails
            // here rather than returning false.
            var matches = Reg.SqlIdentifier.Matches(value);
            var retval = false;
            StringBuilder sb = new StringBuilder();
            if (matches.Count > 0)
            {
                foreach (Match m in matches)
                {
                    for (int i = 1; i < m.Groups.Count; i++)
                    {
                        var g = m.Groups[i];
                        foreach (Capture c in g.Captures)
                        {
                            // retval doubles as a "first part already written" flag, so dots go
                            // only between parts.
                            if (retval)
                                sb.Append('.');
                            if ('[' == c.Value[0])
                                sb.Append(c.Value);
                            else
                            {
                                sb.Append('[');
                                sb.Append(c.Value);
                                sb.Append(']');
                            }
                            retval = true;
                        }
                    }
                }
                // Any match counts as success, even one whose groups capture nothing, which gives
                // an empty string.
                result = sb.ToString();
                return true;
            }
            result = null;
            return false;
        }

        public override ListBase Clone()
        {
            throw new NotImplementedException("FieldNameList.Clone() is not yet implemented.");
        }

        public override string Build()
        {
            return string.Join(", ", ListItems.ToArray());
        }
    }
}
