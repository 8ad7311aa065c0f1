// Stands for a Dynamics AX 7 / Dynamics 365 server: one OData entity set and its records, with the
// key handling, numbering and $filter evaluation the data service does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace DynamicsAx
{
    internal sealed class EntitySet
    {
        private static int _number;
        private const string NewId = "ExpEmpty";

        public string Name { get; private set; }
        public List<string> Keys { get; private set; }
        public Dictionary<string, string> Properties { get; private set; }
        public List<JObject> Records { get; } = new List<JObject>();

        public static IEnumerable<EntitySet> FromCsdl(XDocument csdl)
        {
            var types = new Dictionary<string, XElement>();
            foreach (var schema in csdl.Descendants().Where(e => e.Name.LocalName == "Schema"))
                foreach (var type in schema.Elements().Where(e => e.Name.LocalName == "EntityType"))
                    types[(string)schema.Attribute("Namespace") + "." + (string)type.Attribute("Name")] = type;

            foreach (var es in csdl.Descendants().Where(e => e.Name.LocalName == "EntitySet"))
            {
                var set = new EntitySet { Name = (string)es.Attribute("Name"), Keys = new List<string>(), Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) };
                for (var type = types[(string)es.Attribute("EntityType")]; type != null; type = types.TryGetValue((string)type.Attribute("BaseType") ?? string.Empty, out var b) ? b : null)
                {
                    var key = type.Elements().FirstOrDefault(e => e.Name.LocalName == "Key");
                    if (key != null && set.Keys.Count == 0)
                        set.Keys.AddRange(key.Elements().Select(p => (string)p.Attribute("Name")));
                    foreach (var p in type.Elements().Where(e => e.Name.LocalName == "Property"))
                        set.Properties[(string)p.Attribute("Name")] = (string)p.Attribute("Type");
                }
                yield return set;
            }
        }

        /// <summary>
        /// Stores a new record. Empty string keys, and those the product's entities send as
        /// "ExpEmpty" for a new header, are numbered (ItemId-000001 style, the company key "dat"),
        /// an empty Int64 RecId gets the next record id; a key in use is refused.
        /// </summary>
        public JObject Insert(JObject record, ref long nextRecId)
        {
            foreach (var key in Keys)
            {
                if (!string.IsNullOrEmpty((string)record[key]) && (string)record[key] != NewId)
                    continue;
                record[key] = key.Equals("dataAreaId", StringComparison.OrdinalIgnoreCase) ? "dat" : $"{key.Replace("Number", string.Empty).Replace("Id", string.Empty).ToUpperInvariant()}-{++_number:D6}";
            }
            if (Properties.TryGetValue("RecId", out var recIdType) && recIdType == "Edm.Int64" && (record["RecId"] == null || (long)record["RecId"] == 0))
                record["RecId"] = nextRecId++;

            var values = Keys.ToDictionary(k => k, k => record[k], StringComparer.OrdinalIgnoreCase);
            if (Records.Any(r => matches(r, values)))
                throw new AxException(409, $"The record already exists in {Name}.");

            var stored = new JObject(record.Properties().Where(p => !p.Name.StartsWith("@", StringComparison.Ordinal)));
            Records.Add(stored);
            return stored;
        }

        public JObject Find(Dictionary<string, JToken> key)
        {
            return Records.FirstOrDefault(r => matches(r, key)) ?? throw new AxException(404, $"No record of {Name} has that key.");
        }

        public void Delete(Dictionary<string, JToken> key)
        {
            Records.Remove(Find(key));
        }

        /// <summary>
        /// Key=value pairs separated by commas, or a lone value for a one-part key.
        /// </summary>
        public Dictionary<string, JToken> ParseKey(string text)
        {
            var result = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
            var parts = Regex.Matches(text, @"(?:(\w+)=)?('(?:[^']|'')*'|[^,]+)");
            foreach (Match part in parts)
            {
                var name = part.Groups[1].Success ? part.Groups[1].Value : Keys.Single();
                result[name] = literal(part.Groups[2].Value);
            }
            return result;
        }

        /// <summary>
        /// Records matching a $filter of comparisons (eq, ne, gt, ge, lt, le) joined by and/or,
        /// and evaluated left to right with and binding tighter than or.
        /// </summary>
        public IEnumerable<JObject> Query(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
                return Records.ToList();

            var alternatives = Regex.Split(filter, @"\s+or\s+", RegexOptions.IgnoreCase)
                .Select(alt => Regex.Split(alt, @"\s+and\s+", RegexOptions.IgnoreCase).Select(comparison).ToList()).ToList();
            return Records.Where(r => alternatives.Any(all => all.All(c => c(r)))).ToList();
        }

        private static Func<JObject, bool> comparison(string text)
        {
            // Parentheses are only trimmed from the ends of each comparison, so they never group
            // anything here: "(a or b) and c" is still read as "a or (b and c)", whereas OData
            // evaluates a parenthesised group first.
            var m = Regex.Match(text.Trim().Trim('(', ')'), @"^(\w+)\s+(eq|ne|gt|ge|lt|le)\s+(.+)$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new AxException(400, "The query specified in the URI is not valid: " + text);
            var property = m.Groups[1].Value;
            var op = m.Groups[2].Value.ToLowerInvariant();
            var value = literal(m.Groups[3].Value.Trim());
            return record =>
            {
                var c = compare(record[property], value);
                switch (op)
                {
                    case "eq": return c == 0;
                    case "ne": return c != 0;
                    case "gt": return c > 0;
                    case "ge": return c >= 0;
                    case "lt": return c < 0;
                    default: return c <= 0;
                }
            };
        }

        private static bool matches(JObject record, Dictionary<string, JToken> values)
        {
            return values.All(v => compare(record[v.Key], v.Value) == 0);
        }

        /// <summary>
        /// Strings compare without regard to case, as the AX database does.
        /// </summary>
        private static int compare(JToken a, JToken b)
        {
            // Null sorts below every value here, so lt and le match records whose property is null
            // or missing, and gt and ge match every non-null value when compared with null; in
            // OData, gt, ge, lt and le are false when one operand is null and the other is not.
            if (a == null || a.Type == JTokenType.Null || b == null || b.Type == JTokenType.Null)
                return (a == null || a.Type == JTokenType.Null) && (b == null || b.Type == JTokenType.Null) ? 0 : (a == null || a.Type == JTokenType.Null ? -1 : 1);
            if ((a.Type == JTokenType.Integer || a.Type == JTokenType.Float) && (b.Type == JTokenType.Integer || b.Type == JTokenType.Float))
                return ((decimal)a).CompareTo((decimal)b);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 'text' (quotes doubled inside), Namespace.Enum'Member', numbers, true/false and null.
        /// </summary>
        private static JToken literal(string text)
        {
            var quoted = Regex.Match(text, @"^(?:[\w.]+)?'((?:[^']|'')*)'$");
            if (quoted.Success)
                return quoted.Groups[1].Value.Replace("''", "'");
            if (text == "null")
                return JValue.CreateNull();
            if (text == "true" || text == "false")
                return text == "true";
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l))
                return l;
            if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var d))
                return d;
            return text;
        }
    }
}
