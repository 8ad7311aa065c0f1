// Stands for the pages of Microsoft Dynamics NAV / Business Central published as SOAP web services:
// a page's fields, key, sub-page parts, and the table records behind it (kept in memory).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Renlerio.Stubs.NavServer
{
    /// <summary>One field of a page: its SOAP element name, XSD type and, for options, the option values.</summary>
    public sealed class NavField
    {
        public NavField(string name, string xsdType, string[] options = null) { Name = name; XsdType = xsdType; Options = options; }
        public string Name { get; }
        /// <summary>string, int, decimal, boolean, date, or option (an enumeration named after the field).</summary>
        public string XsdType { get; }
        public string[] Options { get; }
        public bool IsNumeric => XsdType == "int" || XsdType == "decimal";

        /// <summary>The value a new record has when the caller sends none.</summary>
        public string Default => XsdType == "int" || XsdType == "decimal" ? "0" : XsdType == "boolean" ? "false"
            : XsdType == "date" ? "0001-01-01" : XsdType == "option" ? Options[0] : "";
    }

    /// <summary>The shape of a page (or of the line type of a part): name, fields, primary key.</summary>
    public sealed class NavPageDef
    {
        public NavPageDef(string name, params string[] keyFields) { Name = name; KeyFields = keyFields; }
        public string Name { get; }
        public string[] KeyFields { get; }
        /// <summary>Prefix of the number series that fills a blank first key field on Create (null: the key must be given).</summary>
        public string NoSeries { get; set; }
        public List<NavField> Fields { get; } = new List<NavField>();
        /// <summary>Sub-page parts: element name (e.g. SalesLines) and the line page definition.</summary>
        public List<KeyValuePair<string, NavPageDef>> Parts { get; } = new List<KeyValuePair<string, NavPageDef>>();

        public NavPageDef Text(params string[] names) => add("string", names);
        public NavPageDef Int(params string[] names) => add("int", names);
        public NavPageDef Dec(params string[] names) => add("decimal", names);
        public NavPageDef Bool(params string[] names) => add("boolean", names);
        public NavPageDef Date(params string[] names) => add("date", names);
        public NavPageDef Option(string name, params string[] options) { Fields.Add(new NavField(name, "option", options)); return this; }
        public NavPageDef Part(string name, NavPageDef lines) { Parts.Add(new KeyValuePair<string, NavPageDef>(name, lines)); return this; }
        public NavField Field(string name) => Fields.FirstOrDefault(f => f.Name == name);
        private NavPageDef add(string type, string[] names) { foreach (var n in names) Fields.Add(new NavField(n, type)); return this; }
    }

    /// <summary>A record of a page: field values as their XML text, a version that changes on each write, and part lines.</summary>
    public sealed class NavRecord
    {
        internal NavRecord(long recNo) { RecNo = recNo; }
        public long RecNo { get; }
        public int Version { get; internal set; } = 1;
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();
        public Dictionary<string, List<NavRecord>> Lines { get; } = new Dictionary<string, List<NavRecord>>();
        /// <summary>Like NAV's bookmark key: names the record and its version, so a stale key is refused on update.</summary>
        public string Key => RecNo.ToString(CultureInfo.InvariantCulture) + ";" + Version.ToString(CultureInfo.InvariantCulture) + ";";
        public string this[string field] => Values.TryGetValue(field, out var v) ? v : null;
    }

    /// <summary>The error NAV answers with as a SOAP fault.</summary>
    public sealed class NavFaultException : Exception
    {
        public NavFaultException(string message) : base(message) { }
    }

    /// <summary>The records of one page in one company, with NAV's read, filter, create, update and delete rules.</summary>
    public sealed class NavPageStore
    {
        private readonly object _sync = new object();
        private readonly List<NavRecord> _records = new List<NavRecord>();
        private long _nextRecNo = 1;
        private int _nextNo = 1;

        public NavPageStore(NavPageDef def) { Def = def; }
        public NavPageDef Def { get; }

        /// <summary>The records in primary-key order (a copy).</summary>
        public List<NavRecord> Records { get { lock (_sync) return sorted(_records, Def).ToList(); } }

        public NavRecord Read(IDictionary<string, string> keyValues)
        {
            lock (_sync) return _records.FirstOrDefault(r => Def.KeyFields.All(k => !keyValues.ContainsKey(k) || same(Def.Field(k), r[k], keyValues[k])));
        }

        public NavRecord ReadByKey(string key) { lock (_sync) return findByKey(_records, key, false); }

        /// <summary>Filters are AND-ed, each a NAV filter expression on one field; reading starts after the bookmark's record.</summary>
        public List<NavRecord> ReadMultiple(IList<KeyValuePair<string, string>> filters, string bookmarkKey, int setSize)
        {
            lock (_sync)
            {
                var rows = sorted(_records, Def).Where(r => filters.All(f => NavFilter.Matches(fieldOf(Def, f.Key), r[f.Key], f.Value))).ToList();
                if (!string.IsNullOrEmpty(bookmarkKey))
                {
                    var at = rows.FindIndex(r => r.RecNo == recNoOf(bookmarkKey));
                    rows = at < 0 ? new List<NavRecord>() : rows.Skip(at + 1).ToList();
                }
                return setSize > 0 ? rows.Take(setSize).ToList() : rows;
            }
        }

        public NavRecord Create(IDictionary<string, string> values, IDictionary<string, List<Dictionary<string, string>>> lines)
        {
            lock (_sync)
            {
                var rec = new NavRecord(_nextRecNo++);
                foreach (var f in Def.Fields) rec.Values[f.Name] = values.TryGetValue(f.Name, out var v) ? v : f.Default;
                var first = Def.KeyFields[0];
                if (string.IsNullOrEmpty(rec[first]) && Def.NoSeries != null)
                    rec.Values[first] = Def.NoSeries + (_nextNo++).ToString("D5", CultureInfo.InvariantCulture);
                if (Def.KeyFields.Any(k => Def.Field(k).XsdType == "string" && string.IsNullOrEmpty(rec[k])))
                    throw new NavFaultException($"{first} must have a value in {Def.Name}: It cannot be zero or empty.");
                if (_records.Any(r => Def.KeyFields.All(k => same(Def.Field(k), r[k], rec[k]))))
                    throw new NavFaultException($"The record in table {Def.Name} already exists. Identification fields and values: {string.Join(",", Def.KeyFields.Select(k => k + "='" + rec[k] + "'"))}");
                foreach (var part in Def.Parts)
                {
                    rec.Lines[part.Key] = new List<NavRecord>();
                    if (lines != null && lines.TryGetValue(part.Key, out var given)) foreach (var l in given) addLine(rec, part, l);
                }
                _records.Add(rec);
                return rec;
            }
        }

        /// <summary>Writes the given fields of the record named by its key; a key of an older version is refused as NAV does.</summary>
        public NavRecord Update(string key, IDictionary<string, string> values, IDictionary<string, List<Dictionary<string, string>>> lines)
        {
            lock (_sync)
            {
                var rec = findByKey(_records, key, true);
                foreach (var v in values) if (Def.Field(v.Key) != null && v.Key != "Key") rec.Values[v.Key] = v.Value;
                if (lines != null)
                    foreach (var part in Def.Parts)
                    {
                        if (!lines.TryGetValue(part.Key, out var given)) continue;
                        foreach (var l in given)
                        {
                            if (l.TryGetValue("Key", out var lineKey) && !string.IsNullOrEmpty(lineKey))
                            {
                                var line = findByKey(rec.Lines[part.Key], lineKey, true);
                                foreach (var v in l) if (part.Value.Field(v.Key) != null) line.Values[v.Key] = v.Value;
                                line.Version++;
                            }
                            else addLine(rec, part, l);
                        }
                    }
                rec.Version++;
                return rec;
            }
        }

        public bool Delete(string key)
        {
            lock (_sync) return _records.Remove(findByKey(_records, key, true));
        }

        /// <summary>Delete_{Part}: removes one line of any record by the line's key.</summary>
        public bool DeleteLine(string part, string key)
        {
            lock (_sync)
            {
                foreach (var rec in _records)
                    if (rec.Lines.TryGetValue(part, out var list))
                    {
                        var line = findByKey(list, key, false);
                        if (line != null) { list.Remove(line); rec.Version++; return true; }
                    }
                throw new NavFaultException($"The {part} line does not exist. Identification fields and values: Key='{key}'");
            }
        }

        private void addLine(NavRecord rec, KeyValuePair<string, NavPageDef> part, Dictionary<string, string> values)
        {
            var list = rec.Lines[part.Key];
            var line = new NavRecord(rec.RecNo * 10000 + list.Count + 1);
            foreach (var f in part.Value.Fields) line.Values[f.Name] = values.TryGetValue(f.Name, out var v) ? v : f.Default;
            // Lines are numbered in steps of 10000, as NAV's AutoSplitKey does, when none is given.
            if (part.Value.Field("Line_No") != null && line["Line_No"] == "0")
                line.Values["Line_No"] = ((list.Select(l => int.Parse(l["Line_No"], CultureInfo.InvariantCulture)).DefaultIfEmpty(0).Max()) + 10000).ToString(CultureInfo.InvariantCulture);
            list.Add(line);
        }

        private NavRecord findByKey(List<NavRecord> records, string key, bool mustBeCurrent)
        {
            var rec = records.FirstOrDefault(r => r.RecNo == recNoOf(key));
            if (rec == null && mustBeCurrent) throw new NavFaultException($"The {Def.Name} record does not exist. Key='{key}'");
            if (rec != null && mustBeCurrent && rec.Key != key)
                throw new NavFaultException($"Another user has modified the record for this {Def.Name} after you retrieved it from the database.");
            return rec;
        }

        private static long recNoOf(string key)
        {
            var head = (key ?? "").Split(';')[0];
            return long.TryParse(head, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : -1;
        }

        private static NavField fieldOf(NavPageDef def, string name) =>
            def.Field(name) ?? throw new NavFaultException($"The field {name} of {def.Name} does not exist.");

        private static bool same(NavField f, string a, string b) => NavFilter.Compare(f, a, b) == 0;

        private static IEnumerable<NavRecord> sorted(IEnumerable<NavRecord> records, NavPageDef def)
        {
            var list = records.ToList();
            list.Sort((x, y) =>
            {
                foreach (var k in def.KeyFields) { var c = NavFilter.Compare(def.Field(k), x[k], y[k]); if (c != 0) return c; }
                return x.RecNo.CompareTo(y.RecNo);
            });
            return list;
        }
    }

    /// <summary>NAV's filter expressions: a|b alternatives, a..b ranges, &lt;&gt; &lt; &gt; &lt;= &gt;= comparisons, * and ? wildcards, @ for any case, '' for blank.</summary>
    public static class NavFilter
    {
        public static bool Matches(NavField field, string value, string criteria)
        {
            if (criteria == null) return true;
            return splitOutside(criteria, '|').Any(alt => splitOutside(alt, '&').All(term => matchTerm(field, value ?? "", term.Trim())));
        }

        public static int Compare(NavField field, string a, string b)
        {
            if (field != null && field.IsNumeric &&
                decimal.TryParse(a, NumberStyles.Any, CultureInfo.InvariantCulture, out var x) &&
                decimal.TryParse(b, NumberStyles.Any, CultureInfo.InvariantCulture, out var y))
                return x.CompareTo(y);
            return string.Compare(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase);
        }

        private static bool matchTerm(NavField field, string value, string term)
        {
            var range = term.IndexOf("..", StringComparison.Ordinal);
            if (range >= 0)
            {
                var lo = unquote(term.Substring(0, range)); var hi = unquote(term.Substring(range + 2));
                return (lo.Length == 0 || Compare(field, value, lo) >= 0) && (hi.Length == 0 || Compare(field, value, hi) <= 0);
            }
            foreach (var op in new[] { "<>", "<=", ">=", "<", ">", "=" })
                if (term.StartsWith(op, StringComparison.Ordinal))
                {
                    var c = Compare(field, value, unquote(term.Substring(op.Length)));
                    switch (op) { case "<>": return c != 0; case "<=": return c <= 0; case ">=": return c >= 0; case "<": return c < 0; case ">": return c > 0; default: return c == 0; }
                }
            var ignoreCase = term.StartsWith("@", StringComparison.Ordinal);
            var pattern = unquote(ignoreCase ? term.Substring(1) : term);
            if (pattern.IndexOfAny(new[] { '*', '?' }) >= 0)
            {
                var rx = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
                return System.Text.RegularExpressions.Regex.IsMatch(value, rx, ignoreCase ? System.Text.RegularExpressions.RegexOptions.IgnoreCase : System.Text.RegularExpressions.RegexOptions.None);
            }
            return ignoreCase ? string.Equals(value, pattern, StringComparison.OrdinalIgnoreCase) : Compare(field, value, pattern) == 0;
        }

        private static string unquote(string s)
        {
            s = s.Trim();
            return s.Length >= 2 && s[0] == '\'' && s[s.Length - 1] == '\'' ? s.Substring(1, s.Length - 2).Replace("''", "'") : s;
        }

        private static IEnumerable<string> splitOutside(string s, char sep)
        {
            var start = 0; var quoted = false;
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] == '\'') quoted = !quoted;
                else if (s[i] == sep && !quoted) { yield return s.Substring(start, i - start); start = i + 1; }
            }
            yield return s.Substring(start);
        }
    }
}
