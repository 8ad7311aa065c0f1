/*
 * Base for ID lists. It turns a comma-separated string or a sequence into an ordered list,
 * optionally keeping only the ID group that RegIdentifier matches, and mirrors the list in a hash
 * set for fast Contains. The list also feeds SQL IN clauses with single quotes escaped, plain
 * comma-separated text, and a case-insensitive sorted copy. Subclasses supply Count, which the
 * string builders use to decide on empty output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Renlerio.RegexLib.Common;

namespace Renlerio.MPC.Utilities.Publish.Support.IdLists
{
    public abstract class PublisherIdListBase
    {
        private readonly List<string> _list;
        private readonly HashSet<string> _hashSet;

        /// <summary>
        /// Leaves the list and set null, so members that read them cannot be used on instances
        /// built this way.
        /// </summary>
        protected PublisherIdListBase()
        {
        }

        protected PublisherIdListBase(string idList, bool validateIds)
        {
            if (idList == null)
            {
                throw new System.ArgumentNullException("idList", "idList must not be NULL.");
            }

            // Blank or whitespace-only input gives no items. Otherwise items are not trimmed, so
            // "a, b" yields "a" and " b" unless validation cleans them.
            var idListItems = !string.IsNullOrWhiteSpace(idList) ? idList.Split(',') : new string[0];

            _list = validateIds ? buildListWithValidation(idListItems) : buildList(idListItems);
            // Duplicates stay in the list but collapse in the set; Contains uses the set's default
            // comparer, so matching is exact and case-sensitive.
            _hashSet = new HashSet<string>(_list);
        }

        protected PublisherIdListBase(IEnumerable<string> idList, bool validateIds)
        {
            if (idList == null)
            {
                throw new System.ArgumentNullException("idList", "idList must not be NULL.");
            }

            _list = validateIds ? buildListWithValidation(idList) : buildList(idList);
            _hashSet = new HashSet<string>(_list);
        }

        private static List<string> buildList(IEnumerable<string> items)
        {
            return items.ToList();
        }

        /// <summary>
        /// Items that are empty or fail to match are dropped rather than raising errors, so the
        /// list can be shorter than the input.
        /// </summary>
        private static List<string> buildListWithValidation(IEnumerable<string> items)
        {
            RegIdentifier validationRe = new RegIdentifier();

            List<string> list = new List<string>();

            foreach (string item in items)
            {
                var id = cleanUpIdentifier(validationRe, item);
                if (id != null)
                    list.Add(id);
            }

            return list;
        }

        private static string cleanUpIdentifier(Regex reg, string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            var m = reg.Match(id);
            if (!m.Success)
            {
                return null;
            }

            // Only the named ID group is kept, not the whole matched text.
            var val = m.Groups["ID"].Value;

            return val;
        }

        protected List<string> List
        {
            get { return _list; }
        }

        public abstract int Count { get; }
        public string this[int index] { get { return _list[index]; } }

        public IEnumerable<string> Enum()
        {
            return _list;
        }

        public bool Contains(string item)
        {
            return _hashSet.Contains(item);
        }

        internal string CreateSqlInClause(string fieldName)
        {
            // An empty list yields null rather than an "IN()" with nothing inside.
            if (Count == 0) { return null; }

            StringBuilder sb = new StringBuilder();

            // E.g. IDs A and O'B with field F give "F IN('A', 'O''B')".
            sb.Append(fieldName).Append(" IN(");
            sb.Append(createStringList(true));
            sb.Append(")");

            return sb.ToString();
        }

        private static string escapeQuoted(string value)
        {
            // Doubles each single quote, which is how SQL escapes it inside a quoted literal.
            return value == null ? null : value.Replace("'", "''");
        }

        private string createStringList(bool quoted)
        {
            if (Count == 0) { return string.Empty; }

            StringBuilder sb = new StringBuilder();

            // Every item but the last gets a trailing ", "; the last is appended alone, so no
            // separator trails.
            if (_list.Count > 1)
            {
                for (int ii = 0; ii < _list.Count - 1; ii++)
                {
                    if (quoted) { sb.Append("'"); }
                    sb.Append(quoted ? escapeQuoted(_list[ii]) : _list[ii]);
                    if (quoted) { sb.Append("'"); }
                    sb.Append(", ");
                }
            }

            if (quoted) { sb.Append("'"); }
            sb.Append(quoted ? escapeQuoted(_list[Count - 1]) : _list[Count - 1]);
            if (quoted) { sb.Append("'"); }

            return sb.ToString();
        }

        public string CreateStringList()
        {
            return createStringList(false);
        }

        /// <summary>
        /// Sorts a copy, leaving the original order used by the indexer and Enum untouched.
        /// </summary>
        internal IEnumerable<string> GetSorted()
        {
            List<string> list = new List<string>(_list);
            list.Sort(StringComparer.InvariantCultureIgnoreCase);
            return list;
        }
    }
}
