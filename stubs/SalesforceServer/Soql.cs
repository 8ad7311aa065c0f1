// Stands for Salesforce's query engines: a SOQL subset (SELECT fields | count() FROM object
// [WHERE a = v AND b != v …] [ORDER BY f [ASC|DESC]] [LIMIT n]) and a SOSL subset
// (FIND {text} [IN ALL FIELDS] [RETURNING Object(fields), …]), run over the Org's records.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace SalesforceServer
{
    /// <summary>
    /// Parses a query string with one regular expression into fields, object, equality conditions,
    /// sort field and limit. Run then checks each named field on the type and filters, sorts,
    /// truncates and projects the Org's records. Sosl reuses Project for its hits.
    /// </summary>
    public class SoqlQuery
    {
        public string From;
        public List<string> Fields = new List<string>();
        public bool Count;
        public List<Tuple<string, string, JToken>> Conditions = new List<Tuple<string, string, JToken>>(); // field, operator, literal
        public string OrderBy;
        public bool Descending;
        public int? Limit;

        private static readonly Regex Shape = new Regex(
            @"^\s*SELECT\s+(?<fields>.+?)\s+FROM\s+(?<from>\w+)(?:\s+WHERE\s+(?<where>.+?))?(?:\s+ORDER\s+BY\s+(?<order>\w+)(?:\s+(?<dir>ASC|DESC))?)?(?:\s+LIMIT\s+(?<limit>\d+))?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static SoqlQuery Parse(string soql)
        {
            var m = Shape.Match(soql ?? "");
            if (!m.Success) throw new ApiError(400, "MALFORMED_QUERY", "unexpected token in query: " + soql);
            var q = new SoqlQuery { From = m.Groups["from"].Value };
            var fields = m.Groups["fields"].Value.Trim();
            if (Regex.IsMatch(fields, @"^count\(\s*\)$", RegexOptions.IgnoreCase)) q.Count = true;
            else q.Fields = fields.Split(',').Select(f => f.Trim()).ToList();
            if (m.Groups["where"].Success) q.Conditions = parseWhere(m.Groups["where"].Value);
            if (m.Groups["order"].Success)
            {
                q.OrderBy = m.Groups["order"].Value;
                q.Descending = string.Equals(m.Groups["dir"].Value, "DESC", StringComparison.OrdinalIgnoreCase);
            }
            if (m.Groups["limit"].Success) q.Limit = int.Parse(m.Groups["limit"].Value, CultureInfo.InvariantCulture);
            return q;
        }

        // field op literal [AND field op literal]…; string literals take \' and \\ escapes.
        private static List<Tuple<string, string, JToken>> parseWhere(string where)
        {
            var result = new List<Tuple<string, string, JToken>>();
            var i = 0;
            while (true)
            {
                // Only = and != joined by AND are parsed here. OR, LIKE, IN, range comparisons,
                // relationship fields and subqueries, all valid SOQL, give MALFORMED_QUERY.
                var cond = new Regex(@"\G\s*(?<f>\w+)\s*(?<op>!=|=)\s*", RegexOptions.IgnoreCase).Match(where, i);
                if (!cond.Success) throw new ApiError(400, "MALFORMED_QUERY", "unexpected token in WHERE: " + where.Substring(i));
                i = cond.Index + cond.Length;
                JToken literal;
                if (i < where.Length && where[i] == '\'')
                {
                    var sb = new StringBuilder();
                    for (i++; ; i++)
                    {
                        if (i >= where.Length) throw new ApiError(400, "MALFORMED_QUERY", "unterminated string in WHERE");
                        if (where[i] == '\\' && i + 1 < where.Length) sb.Append(where[++i]);
                        else if (where[i] == '\'') { i++; break; }
                        else sb.Append(where[i]);
                    }
                    literal = new JValue(sb.ToString());
                }
                else
                {
                    var word = new Regex(@"\G[\w.\-]+").Match(where, i);
                    if (!word.Success) throw new ApiError(400, "MALFORMED_QUERY", "unexpected token in WHERE: " + where.Substring(i));
                    i += word.Length;
                    bool b;
                    double d;
                    // Unquoted date and datetime literals fail every parse below and throw
                    // MALFORMED_QUERY, though Salesforce accepts them.
                    if (bool.TryParse(word.Value, out b)) literal = new JValue(b);
                    else if (word.Value.Equals("null", StringComparison.OrdinalIgnoreCase)) literal = JValue.CreateNull();
                    else if (double.TryParse(word.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) literal = new JValue(d);
                    else throw new ApiError(400, "MALFORMED_QUERY", "unexpected token: " + word.Value);
                }
                result.Add(Tuple.Create(cond.Groups["f"].Value, cond.Groups["op"].Value, literal));
                var and = new Regex(@"\G\s+AND\s+", RegexOptions.IgnoreCase).Match(where, i);
                if (!and.Success)
                {
                    if (where.Substring(i).Trim().Length > 0) throw new ApiError(400, "MALFORMED_QUERY", "unexpected token in WHERE: " + where.Substring(i));
                    return result;
                }
                i += and.Length;
            }
        }

        /// <summary>The matching records, each holding the selected fields only.</summary>
        public List<JObject> Run(Org org)
        {
            var type = org.Type(From);
            foreach (var f in Fields.Concat(Conditions.Select(c => c.Item1)).Concat(OrderBy == null ? new string[0] : new[] { OrderBy }))
            {
                if (type.Field(f) == null) throw new ApiError(400, "INVALID_FIELD", "No such column '" + f + "' on entity '" + type.Name + "'.");
            }
            IEnumerable<JObject> rows = org.Records(type.Name).Where(r => Conditions.All(c => Matches(r[type.Field(c.Item1).Name], c.Item2, c.Item3)));
            if (OrderBy != null)
            {
                var key = type.Field(OrderBy).Name;
                // Sorting compares values as ordinal strings, so numbers order as text (10 before
                // 9), unlike Salesforce, which orders by the field's type.
                rows = Descending ? rows.OrderByDescending(r => r[key]?.ToString(), StringComparer.Ordinal) : rows.OrderBy(r => r[key]?.ToString(), StringComparer.Ordinal);
            }
            if (Limit.HasValue) rows = rows.Take(Limit.Value);
            return rows.Select(r => Project(type, r, Fields)).ToList();
        }

        public static bool Matches(JToken value, string op, JToken literal)
        {
            bool equal;
            if (value == null || value.Type == JTokenType.Null) equal = literal.Type == JTokenType.Null;
            else if (literal.Type == JTokenType.Float || literal.Type == JTokenType.Integer) equal = (value.Type == JTokenType.Float || value.Type == JTokenType.Integer) && (double)value == (double)literal;
            else if (literal.Type == JTokenType.Boolean) equal = value.Type == JTokenType.Boolean && (bool)value == (bool)literal;
            else equal = literal.Type == JTokenType.String && string.Equals(value.ToString(), (string)literal, StringComparison.OrdinalIgnoreCase);
            return op == "=" ? equal : !equal;
        }

        public static JObject Project(SObjectType type, JObject record, IEnumerable<string> fields)
        {
            var row = new JObject();
            foreach (var f in fields)
            {
                var name = type.Field(f).Name;
                row[name] = record[name] ?? JValue.CreateNull();
            }
            if (row["Id"] == null) row["Id"] = record["Id"];
            return row;
        }
    }

    public static class Sosl
    {
        private static readonly Regex Shape = new Regex(
            @"^\s*FIND\s+\{(?<text>[^}]*)\}(?:\s+IN\s+ALL\s+FIELDS)?(?:\s+RETURNING\s+(?<returning>.+))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Returning = new Regex(@"(?<obj>\w+)(?:\s*\((?<fields>[^)]*)\))?", RegexOptions.IgnoreCase);

        /// <summary>Records whose text fields contain the search text, per RETURNING object (all objects without it).</summary>
        public static List<Tuple<SObjectType, JObject>> Run(Org org, string sosl)
        {
            var m = Shape.Match(sosl ?? "");
            if (!m.Success) throw new ApiError(400, "MALFORMED_SEARCH", "No search term found. The search term must be enclosed in braces.");
            var text = m.Groups["text"].Value.Trim();
            var targets = m.Groups["returning"].Success
                ? Returning.Matches(m.Groups["returning"].Value).Cast<Match>()
                           .Select(r => Tuple.Create(org.Type(r.Groups["obj"].Value), r.Groups["fields"].Success ? r.Groups["fields"].Value.Split(',').Select(f => f.Trim()).Where(f => f.Length > 0).ToList() : new List<string>()))
                : org.Types.Select(t => Tuple.Create(t, new List<string>()));
            var hits = new List<Tuple<SObjectType, JObject>>();
            foreach (var target in targets)
            {
                var textFields = target.Item1.Fields.Where(f => f.Type == "string" || f.Type == "textarea" || f.Type == "email").Select(f => f.Name).ToList();
                foreach (var f in target.Item2)
                {
                    if (target.Item1.Field(f) == null) throw new ApiError(400, "INVALID_FIELD", "No such column '" + f + "' on entity '" + target.Item1.Name + "'.");
                }
                // A hit here is any substring match in a text field, whereas real SOSL matches
                // indexed words and terms rather than arbitrary substrings.
                hits.AddRange(org.Records(target.Item1.Name)
                                 .Where(r => textFields.Any(f => r[f] != null && r[f].ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0))
                                 .Select(r => Tuple.Create(target.Item1, SoqlQuery.Project(target.Item1, r, target.Item2))));
            }
            return hits;
        }
    }
}
