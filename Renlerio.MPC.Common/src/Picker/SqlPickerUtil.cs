/*
 * Turns a picker's runtime filter state into SQL predicate text. InjectRuntimeFilter maps output
 * column names to their expressions in the popup query, asks BuildActiveFilterSqlExpr for the
 * combined predicate and substitutes it for the query's runtime-filter placeholder. For each
 * filtered column, the filter text is parsed by a shared regex into range, null and comparison
 * options. Each option becomes a FilterExpr, an operator-tagged SQL suffix that is later appended
 * to the column expression, and the suffixes are grouped by AND and OR. Operand handling depends
 * on the column's operand type, and a case-insensitive collation clause is read from the global
 * cache on each call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.RegexLib.WebConfig;

namespace Renlerio.MPC.Common.Picker
{
    internal static class SqlPickerUtil
    {
        /// <summary>
        /// Given the original popup query SQL, expands any runtime column filters into the
        /// equivalent AND'd predicates and substitutes them for the runtime filter placeholder.
        /// </summary>
        public static string InjectRuntimeFilter(string originalPopupQuerySql, PickerCacheState runtimeState, int catIndex)
        {
            // Pass the output column expressions so runtime column filters are compared against the full expression.
            var columnExprMap = FilterFormula.PopupQueryBuilder.ExtractColumnExpressionMap(originalPopupQuerySql);
            var runtimeExpr = BuildActiveFilterSqlExpr(runtimeState, columnExprMap);
            // When no predicate is built, the null or empty expression is passed on as is, so the
            // placeholder receives no extra condition.
            if (!string.IsNullOrEmpty(runtimeExpr))
                runtimeExpr = " AND (" + runtimeExpr + ")";
            return FilterFormula.PopupQueryBuilder.ReplaceRuntimeFilter(originalPopupQuerySql, runtimeExpr);
        }

        /// <summary>
        /// Produces the compounded keyword-filter predicates (column filters + quick filter) as a SQL expression string.
        /// Does NOT include the surrounding " AND (...)" chrome - caller is responsible for that.
        /// Returns null when no predicates are contributed.
        /// </summary>
        public static string BuildActiveFilterSqlExpr(PickerCacheState state, CaseInsensitiveDictionary<string> lookupColumnExprMap = null)
        {
            var columns = state.Columns;
            // The collation clause is looked up once per call and reused for every text predicate.
            var caseInsensCollation = getCaseInsensCollation();

            // This delimiter joins the separate groups of each column and the quick filter: with
            // Or, two filtered columns give (A) OR (B); otherwise (A) AND (B).
            var delim = MatchBehavior.Or == state.ActiveFilterMatchBehavior ? " OR " : " AND ";
            var activeFilterExpr = new DelimitedString(delim);

            foreach (var column in columns.EnumColumns())
            {
                // Columns without filter text add nothing.
                if (column.DisplaySettings.ColumnFilter == null)
                    continue;

                // Use the output column expression when one is known for this column.
                var bareColumnName = lookupColumnExprMap != null && lookupColumnExprMap.ContainsKey(column.InternalName)
                                        ? lookupColumnExprMap[column.InternalName]
                                        : column.InternalName;
                var columnName = PrepColumnName(bareColumnName, column.ColumnInfo);

                // False only when the column expression is the literal NULL; range and comparison
                // options then emit IS NOT NULL alone, which no row satisfies.
                var wrapForNonText = columnName != "NULL";
                bool buildOk;
                List<FilterExpr> columnExpr;
                // Exact-match mode skips parsing and compares the whole filter text as one
                // literal.
                if (state.ActiveFilterExactMatch)
                    buildOk = buildFilterColumnSqlExact(column, out columnExpr);
                else
                    buildOk = buildFilterColumnSql(column, caseInsensCollation, wrapForNonText, state.LogicalOperatorStyle, out columnExpr);
                // A column whose filter fails to build is left out entirely, including any options
                // that did build.
                if (!buildOk)
                    continue;

                // The AND group and the OR group each repeat the column name before every suffix
                // and are appended as separate parenthesised entries. For example, AND suffixes
                // LIKE '%a%' and NOT LIKE '%b%' on Name give ("Name" LIKE '%a%' AND "Name" NOT
                // LIKE '%b%').
                if (columnExpr.Count > 1)
                {
                    var andExprs = createSqlFromFilterExpr(
                        columnExpr.Where(ex => ex.Op == LogicalOp.And).Select(ex => ex.Expr),
                        columnName, " AND ");
                    var orExprs = createSqlFromFilterExpr(
                        columnExpr.Where(ex => ex.Op == LogicalOp.Or).Select(ex => ex.Expr),
                        columnName, " OR ");
                    if (!string.IsNullOrEmpty(andExprs))
                        activeFilterExpr.Append("(" + andExprs + ")");
                    if (!string.IsNullOrEmpty(orExprs))
                        activeFilterExpr.Append("(" + orExprs + ")");
                }
                else
                    activeFilterExpr.Append("(" + columnName + columnExpr[0].Expr + ")");
            }

            // A negative index means no quick filter is active.
            if (state.QuickFilterColumnIndex >= 0)
            {
                var column = columns[state.QuickFilterColumnIndex];

                // Same column expression handling as the column filters above.
                var bareColumnName = lookupColumnExprMap != null && lookupColumnExprMap.ContainsKey(column.InternalName)
                                        ? lookupColumnExprMap[column.InternalName]
                                        : column.InternalName;
                var item = state.QuickFilterItem;

                // Inside LIKE, [0-9] is a character class, so "#" matches values that begin with a
                // digit; it is appended without further escaping.
                if (item == "#")    // Do this: [0-9]
                    item = "[0-9]";
                if (item != null && !StringExt.AreEqual("All", item))
                {
                    // Quick filters apply only to text columns; for other column types nothing is
                    // added. For example, item B gives ("Name" LIKE 'B%'), with the collation
                    // clause before LIKE when one applies.
                    if (column.ColumnInfo.IsText)
                    {
                        var columnName = PrepColumnName(bareColumnName, column.ColumnInfo);
                        activeFilterExpr.Append("(" + columnName + caseInsensCollation + " LIKE '" + item.Replace("'", "''") + "%')");
                    }
                }
            }

            // Returns null rather than an empty string when nothing was appended.
            return activeFilterExpr.Length > 0 ? activeFilterExpr.ToString() : null;
        }

        /// <summary>
        /// The category pseudo-columns are used as given; every other name goes through EscapeName.
        /// </summary>
        internal static string PrepColumnName(string columnName, PickerColumnInfo columnInfo, bool forDisplay = false)
        {
            var output = "$CategoryName" == columnInfo.Name || "$SuperCategoryName" == columnInfo.Name
                            ? columnName
                            : EscapeName(columnName);

            var result = output;
            
            // Strips a leading color( or image( and the final character. For example, 'color(red)'
            // has length 10, so SUBSTRING from position 7 for 3 characters gives red; other values
            // pass through.
            if (columnInfo.IsVisual)
            {
                result = 
                    "CASE WHEN LEN(" + output + ") >= 7 AND LOWER(LEFT(" + output + ", 6)) IN ('color(', 'image(') " +
                        "THEN SUBSTRING(" + output + ", 7, LEN(" + output + ") - 7) " + 
                        "ELSE " + output + 
                    " END";
            }

            var operandType = getOperandType(columnInfo);
            // Both time forms are built from output, not result, so they replace any visual
            // wrapping. ISDATE turns non-date values into NULL instead of a conversion error.
            if (operandType == FilterOperandType.Time)
            {
                if (forDisplay)
                {
                    // Style 100 yields text like "Jan  1 2000  1:05PM"; its right 7 characters
                    // keep only the clock time with AM or PM.
                    result =
                        "RIGHT(CONVERT(char(19), CASE WHEN ISDATE(" + output + ") = 1 THEN CONVERT(datetime, " + output + ") ELSE NULL END, 100), 7)";
                }
                else
                {
                    // Style 108 is hh:mi:ss, and char(5) cuts it to hh:mi, so comparisons ignore
                    // seconds.
                    result = 
                        "CONVERT(char(5), CASE WHEN ISDATE(" + output + ") = 1 THEN CONVERT(datetime, " + output + ") ELSE NULL END, 108)";
                }
            }

            return result;
        }

        /// <summary>
        /// Wraps a bare name in double quotes, e.g. Description becomes "Description", while
        /// mv.Description or an already quoted name is left unchanged.
        /// </summary>
        public static string EscapeName(string columnName)
        {
            const string QUOTE = "\"";

            // Names that are already quoted or qualified are passed through as-is
            var result =
                columnName.StartsWith(QUOTE) || columnName.EndsWith(QUOTE) || columnName.Contains(".")
                ? columnName
                : QUOTE + columnName + QUOTE;

            return result;
        }

        #region Class Utilities

        /// <summary>
        /// Expr is a suffix such as " IS NULL" or " = 5" that is appended directly after the column
        /// expression; Op picks the AND or OR group it joins.
        /// </summary>
        internal class FilterExpr
        {
            public FilterExpr(LogicalOp logicalOp, string expr)
            {
                Op = logicalOp;
                Expr = expr;
            }

            public LogicalOp Op { get; }
            public string Expr { get; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each expression gets its own copy of the column name before it, because SQL has no
        /// shorthand like Name LIKE 'a' OR LIKE 'b'.
        /// </summary>
        private static string createSqlFromFilterExpr(IEnumerable<string> exprs, string columnName, string exprDelimiter)
        {
            var expression = new DelimitedString(exprDelimiter);
            foreach (var expr in exprs)
                expression.Append(columnName + expr);
            return expression.ToString();
        }

        /// <summary>
        /// Adds a COLLATE clause only when the database collation is case sensitive and names a
        /// case-insensitive counterpart; otherwise the clause is empty and the database collation
        /// applies unchanged.
        /// </summary>
        private static string getCaseInsensCollation()
        {
            var collation = ((GlobalDatabaseCollation)MasterCache.Global(GlobalCacheKey.DatabaseCollation)).Value;
            return collation.IsCaseSensitive && collation.HasCaseSensitivityInverse ? " COLLATE " + collation.CaseSensitivityInverse : string.Empty;
        }

        /// <summary>
        /// One regex instance serves every call; its named groups (RANGE, NULL, COMPARISON, V1, V2,
        /// OPERAND, OPERATOR, LOGICAL, NEGNULL) drive the builders below.
        /// </summary>
        private static readonly RegOptionPickerFilter _regFilter = new();

        private enum FilterOperandType
        {
            Unknown,
            Text,
            Numeric,
            Boolean,
            DateTime,
            Date,
            Time
        }

        /// <summary>
        /// Returns false when the filter has no regex matches or any range or comparison option
        /// fails; the caller then drops the whole column. When an option reports the column is
        /// absent from the output, it returns at once with just the IS NOT NULL suffix.
        /// </summary>
        private static bool buildFilterColumnSql(PickerColumn column, string caseInsensCollation, bool columnExistsInOutput, LogicalOp logicalOp, out List<FilterExpr> outExpr)
        {
            outExpr = new List<FilterExpr>();

            var matches = _regFilter.Matches(column.DisplaySettings.ColumnFilter);
            if (matches.Count == 0)
                return false;

            var filterOperandType = getOperandType(column.ColumnInfo);

            var opSuccess = true;
            for (var i = 0; i < matches.Count; i++)    // We have multiple keyword options (ex. <>D;E;F, which is not between D and E nor F)
            {
                var match = matches[i];
                if (match.Groups["RANGE"].Success)
                {
                    var rangeSuccess = addRangeFilter(caseInsensCollation, outExpr, match, filterOperandType, columnExistsInOutput, out var requiresNullCheck);
                    if (!rangeSuccess)
                        opSuccess = false;

                    if (requiresNullCheck)
                        return opSuccess;
                }
                else if (match.Groups["NULL"].Success)
                {
                    addNullFilter(outExpr, match);
                }
                else if (match.Groups["COMPARISON"].Success)
                {
                    var compSuccess = addComparisonFilter(column.ColumnInfo, caseInsensCollation, outExpr, match, filterOperandType, logicalOp, columnExistsInOutput, out var requiresNullCheck);
                    if (!compSuccess)
                        opSuccess = false;

                    if (requiresNullCheck)
                        return opSuccess;
                }
            }

            return opSuccess;
        }

        /// <summary>
        /// Both forms are AND-tagged, so a null test always restricts rather than widens.
        /// </summary>
        private static void addNullFilter(List<FilterExpr> outExpr, Match match)
        {
            var expr = match.Groups["NEGNULL"].Success
                ? new FilterExpr(LogicalOp.And, " IS NOT NULL")
                : new FilterExpr(LogicalOp.And, " IS NULL");

            outExpr.Add(expr);
        }

        /// <summary>
        /// V1 and V2 are cleaned without wildcards and their quotes doubled before being embedded.
        /// Boolean and Unknown columns cannot take a range and return false.
        /// </summary>
        private static bool addRangeFilter(string caseInsensCollation, List<FilterExpr> outExpr, Match match, FilterOperandType FilterOperandType, bool columnExistsInOutput, out bool stop)
        {
            stop = false;

            if (!columnExistsInOutput)
            {
                // NOTE: This is an attempt to skip all rows without additional SQL
                outExpr.Add(new FilterExpr(LogicalOp.And, " IS NOT NULL"));
                stop = true;
                return true;
            }

            var value1 = PickerUtil.CleanOperandWithoutWildcards(match.Groups["V1"].Value)?.Replace("'", "''");
            var value2 = PickerUtil.CleanOperandWithoutWildcards(match.Groups["V2"].Value)?.Replace("'", "''");

            switch (FilterOperandType)
            {
                case FilterOperandType.Text:
                    outExpr.Add(new FilterExpr(LogicalOp.And, caseInsensCollation + " BETWEEN '" + value1 + "' AND '" + value2 + "'"));
                    break;
                case FilterOperandType.Time:
                    // Time values get the same fixed date prefix as in addComparisonFilter, so
                    // time-only bounds compare as datetimes.
                    outExpr.Add(new FilterExpr(LogicalOp.And, " BETWEEN '12/30/1899 " + value1 + "' AND '12/30/1899 " + value2 + "'"));
                    break;
                case FilterOperandType.DateTime:
                    // A date-only lower bound is set to the start of its day and a date-only upper
                    // bound to 11:59:59 PM, so the whole final day is included; bounds with a time
                    // part are kept as typed.
                    if (DateTime.TryParse(value1, out var dtOpVal1) && dtOpVal1.TimeOfDay == TimeSpan.Zero)
                        value1 = dtOpVal1.ToString("yyyy-MM-dd") + " 12:00:00 AM";
                    if (DateTime.TryParse(value2, out var dtOpVal2) && dtOpVal2.TimeOfDay == TimeSpan.Zero)
                        value2 = dtOpVal2.ToString("yyyy-MM-dd") + " 11:59:59 PM";
                    outExpr.Add(new FilterExpr(LogicalOp.And, " BETWEEN '" + value1 + "' AND '" + value2 + "'"));
                    break;
                case FilterOperandType.Date:
                    outExpr.Add(new FilterExpr(LogicalOp.And, " BETWEEN '" + value1 + "' AND '" + value2 + "'"));
                    break;
                case FilterOperandType.Numeric:
                    // Both bounds must parse as numbers, because numeric bounds are written
                    // without quotes.
                    if (double.TryParse(value1, NumberStyles.Any, null, out _) && double.TryParse(value2, NumberStyles.Any, null, out _))
                        outExpr.Add(new FilterExpr(LogicalOp.And, " BETWEEN " + value1 + " AND " + value2));
                    else
                        return false;
                    break;
                case FilterOperandType.Unknown:
                case FilterOperandType.Boolean:
                    // Not supported; the between clause is not processed
                    return false;   // nothing processed
            }

            return true;
        }

        /// <summary>
        /// Checks run in a fixed order: text, boolean, date with time, date, time, then numeric. A
        /// column with both date and time formats is therefore DateTime even if it is also numeric.
        /// </summary>
        private static FilterOperandType getOperandType(PickerColumnInfo columnInfo)
        {
            if (columnInfo.IsText)
                return FilterOperandType.Text;

            if (columnInfo.IsBoolean)
                return FilterOperandType.Boolean;

            if (columnInfo.HasDateFormat && columnInfo.HasTimeFormat)
                return FilterOperandType.DateTime;

            if (columnInfo.HasDateFormat)
                return FilterOperandType.Date;

            if (columnInfo.HasTimeFormat)
                return FilterOperandType.Time;

            if (columnInfo.IsNumeric)
                return FilterOperandType.Numeric;

            return FilterOperandType.Unknown;
        }

        /// <summary>
        /// The operator comes from getExpressionParts, and the logical op may be overridden by the
        /// option's own keyword. Text and date operands are quoted; numeric operands must parse and
        /// stay unquoted.
        /// </summary>
        private static bool addComparisonFilter(PickerColumnInfo columnInfo, string caseInsensCollation, List<FilterExpr> outExpr, Match match, FilterOperandType filterOperandType, LogicalOp logicalOperand, bool columnExistsInOutput, out bool stop)
        {
            stop = false;
            
            if (!columnExistsInOutput)
            {
                //NOTE:  This is an attempt to skip all rows without additional SQL
                outExpr.Add(new FilterExpr(LogicalOp.And, " IS NOT NULL"));
                stop = true;
                return true;
            }

            logicalOperand = applyUserLogicalOperator(logicalOperand, match, out var invert);
            
            getExpressionParts(columnInfo, caseInsensCollation, match, filterOperandType, invert, out var exprOperand, out var exprOperator);
            
            switch (filterOperandType)
            {
                case FilterOperandType.Text:
                    outExpr.Add(new FilterExpr(logicalOperand, exprOperator + "'" + exprOperand + "'"));
                    break;
                case FilterOperandType.Numeric:
                    // Validate and add numeric filters
                    if (double.TryParse(exprOperand, NumberStyles.Any, null, out _))
                        outExpr.Add(new FilterExpr(logicalOperand, exprOperator + exprOperand));
                    else
                        return false;   // nothing processed
                    break;
                case FilterOperandType.Boolean:
                    // Only 0, FALSE, F, NO and N (any case) map to 0; every other operand,
                    // including text such as maybe, maps to 1.
                    switch (exprOperand.ToUpperInvariant())
                    {
                        case "0":
                        case "FALSE":
                        case "F":
                        case "NO":
                        case "N":
                            outExpr.Add(new FilterExpr(logicalOperand, exprOperator + "0"));
                            break;

                        default:
                            outExpr.Add(new FilterExpr(logicalOperand, exprOperator + "1"));
                            break;
                    }

                    break;
                case FilterOperandType.DateTime:
                    // NOTE: When a DateTime is filtered by '=' or '<>' and the operand is a date-only value (e.g. 2020-12-03),
                    // we convert the operand to a range within that date with up to the 3rd decimal place of seconds (e.g. .998).
                    if ((exprOperator.Contains("<>") || exprOperator.Contains("=")) &&
                        DateTime.TryParse(exprOperand, out var dtOpVal) && dtOpVal.TimeOfDay == TimeSpan.Zero)
                    {
                        var dtOperand = dtOpVal.ToString("yyyy-MM-dd");
                        var sqlRangeExpr = " BETWEEN '" + dtOperand + " 00:00:00' AND '" + dtOperand + " 23:59:59.998'";
                        if (exprOperator == " <> ")
                        {
                            outExpr.Add(new FilterExpr(logicalOperand, " NOT " + sqlRangeExpr));
                        }
                        else
                        {
                            outExpr.Add(new FilterExpr(logicalOperand, sqlRangeExpr));
                        }
                    }
                    else
                    {
                        outExpr.Add(new FilterExpr(logicalOperand, exprOperator + "'" + exprOperand + "'"));
                    }
                    break;
                case FilterOperandType.Date:
                    outExpr.Add(new FilterExpr(logicalOperand, exprOperator + "'" + exprOperand + "'"));
                    break;
                case FilterOperandType.Time:
                    // Time-only operands get a fixed date prefix so they compare as datetimes.
                    outExpr.Add(new FilterExpr(logicalOperand, exprOperator + "'12/30/1899 " + exprOperand + "'"));
                    break;
                case FilterOperandType.Unknown:
                default:
                    return false;   // nothing processed
            }

            return true;
        }

        /// <summary>
        /// An explicit operator in the filter wins. Otherwise text defaults to LIKE, or NOT LIKE
        /// when inverted, and other types to = or &lt;&gt;. The collation is prefixed only to the
        /// plain LIKE default, after cleanOperand has seen the bare operator.
        /// </summary>
        private static void getExpressionParts(PickerColumnInfo columnInfo, string caseInsensCollation, Match match, FilterOperandType filterOperandType, bool invert, out string exprOperand, out string exprOperator)
        {
            exprOperand = match.Groups["OPERAND"].Value;

            var userOperator = match.Groups["OPERATOR"].Value;
            if (userOperator!.Length == 0)
                userOperator = null;

            const string EXACT = " = ";
            const string NOT_EXACT = " <> ";
            const string WILDCARD = " LIKE ";
            const string NOT_WILDCARD = " NOT LIKE ";

            exprOperator = filterOperandType switch
                           {
                               FilterOperandType.Text => userOperator ?? (invert ? NOT_WILDCARD : WILDCARD),
                               _ => userOperator ?? (invert ? NOT_EXACT : EXACT),
                           };

            exprOperand = cleanOperand(columnInfo, exprOperator, exprOperand);

            if (exprOperator == WILDCARD)
                exprOperator = caseInsensCollation + exprOperator;
        }

        /// <summary>
        /// AND or + gives And; NOT or - gives And with invert set; OR gives Or. An empty or
        /// unrecognised keyword keeps the default passed in from the state's LogicalOperatorStyle.
        /// </summary>
        private static LogicalOp applyUserLogicalOperator(LogicalOp logicalOperand, Match match, out bool invert)
        {
            var logicalOperator = match.Groups["LOGICAL"].Value.ToUpperInvariant();
            invert = false;
            switch (logicalOperator)
            {
                case "AND":
                case "+":
                    logicalOperand = LogicalOp.And;
                    break;
                case "NOT":
                case "-":
                    logicalOperand = LogicalOp.And;
                    invert = true;
                    break;
                case "OR":
                    logicalOperand = LogicalOp.Or;
                    break;
                case "": // Use Default
                    break;
            }

            return logicalOperand;
        }

        /// <summary>
        /// The whole filter text becomes a single " = '...'" suffix with quotes doubled, and this
        /// always reports success.
        /// </summary>
        private static bool buildFilterColumnSqlExact(PickerColumn column, out List<FilterExpr> outExpr)
        {
            outExpr = new List<FilterExpr>();

            const string EXACT = " = ";
            var filter = column.DisplaySettings.ColumnFilter;
            outExpr.Add(new FilterExpr(LogicalOp.Or, EXACT + "'" + filter?.Replace("'", "''") + "'"));

            return true;
        }
        
        [SuppressMessage("Style", "IDE0011:Add braces", Justification = "Only gets confusing.")]
        private static string cleanOperand(PickerColumnInfo columnInfo, string exprOperator, string operand)
        {
            // wildcardFound is tested on the raw operand, so a * or % anywhere stops the implicit
            // contains wrapping.
            var numChars = operand.Length;
            var builder = new StringBuilder(numChars);
            var wildcardFound = operand.Contains("*") || operand.Contains("%");

            for (var i = 0; i < numChars; i++)
            {
                switch (operand[i])
                {
                    case '\'':  // Not allowed in SQL
                        builder.Append("''");
                        break;
                    // Brackets are wrapped as [[] and []] so LIKE treats them as literal
                    // characters instead of a character class.
                    case '[':   // Not allowed as data
                    case ']':
                        builder.Append("[" + operand[i] + "]");
                        break;
                    case '*':   // Explicit translation for SQL
                        builder.Append("%");
                        break;
                    case '%':   // Ignored to avoid doubling wildcards
                    default:
                        builder.Append(operand[i]);
                        break;
                }
            }

            // Without an explicit wildcard, LIKE and NOT LIKE become contains tests: abc becomes
            // %abc%, while a*b becomes a%b and is not wrapped.
            if (!wildcardFound && (" LIKE " == exprOperator || " NOT LIKE " == exprOperator))
            {
                builder.Insert(0, '%');
                builder.Append('%');
            }

            return builder.ToString();
        }

        #endregion
    }
}
