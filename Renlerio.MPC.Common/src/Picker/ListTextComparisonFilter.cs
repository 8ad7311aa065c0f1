/*
 * Filters cell text with text clauses. getTextComparisonOperator picks each clause's operator.
 * Explicit comparison symbols map to ordered comparisons. With no operator, wildcards at the ends
 * of the operand choose begins-with, ends-with or contains. Operations compare case-insensitively
 * with the column culture, and for visual columns a wrapper is stripped from the cell text first.
 * Accept combines the clauses with All or Any according to the logical op set in the base class.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using static Renlerio.MPC.Common.StateManagement.UserState;

namespace Renlerio.MPC.Common.Picker
{
    internal class ListTextComparisonFilter : ListComparisonFilter
    {
        /// <summary>
        /// Separate from the base operator enum because it adds BeginsWith, Contains and EndsWith.
        /// </summary>
        private enum TextComparisonOperator
        {
            BeginsWith,
            Contains,
            EndsWith,
            Equals,
            GreaterThan,
            GreaterThanOrEqual,
            LessThan,
            LessThanOrEqual,
            DoesNotEqual
        }

        /// <summary>
        /// One parsed clause: operator, operand, culture and whether the cell text needs
        /// unwrapping.
        /// </summary>
        private class TextOperation
        {
            private readonly CultureInfo _cultureInfo;

            private bool _forVisualColumn;

            private bool Exclusion { get; set; }

            private TextComparisonOperator Operator { get; set; }

            private string Operand { get; set; }

            public TextOperation(bool isExclusion, TextComparisonOperator op, string operand, CultureInfo cultureInfo, bool forVisualColumn)
            {
                Exclusion = isExclusion;
                Operator = op;
                Operand = operand;
                _cultureInfo = cultureInfo;
                _forVisualColumn = forVisualColumn;
            }

            /// <summary>
            /// The regex constructor upper-cases the operand, and every comparison here ignores
            /// case, so the result does not depend on the case the user typed.
            /// </summary>
            public bool Accept(string textToFilter)
            {
                var accept = false;

                var ctt = clean(textToFilter);

                switch (Operator)
                {
                    case TextComparisonOperator.BeginsWith:
                        accept = ctt.StartsWith(Operand, true, _cultureInfo);
                        break;
                    case TextComparisonOperator.Contains:
                        // An empty operand is found at index 0, so a clause that was only "*"
                        // accepts every non-empty cell.
                        accept = _cultureInfo.CompareInfo.IndexOf(ctt, Operand, CompareOptions.IgnoreCase) != -1;
                        break;
                    case TextComparisonOperator.EndsWith:
                        accept = ctt.EndsWith(Operand, true, _cultureInfo);
                        break;
                    case TextComparisonOperator.Equals:
                        // Uses culture-aware Compare rather than ordinal equality, so the column
                        // culture's rules decide what counts as equal.
                        accept = string.Compare(ctt, Operand, _cultureInfo, CompareOptions.IgnoreCase) == 0;
                        break;
                    case TextComparisonOperator.DoesNotEqual:
                        accept = string.Compare(ctt, Operand, _cultureInfo, CompareOptions.IgnoreCase) != 0;
                        break;
                    case TextComparisonOperator.GreaterThan:
                        accept = string.Compare(ctt, Operand, _cultureInfo, CompareOptions.IgnoreCase) > 0;
                        break;
                    case TextComparisonOperator.GreaterThanOrEqual:
                        accept = string.Compare(ctt, Operand, _cultureInfo, CompareOptions.IgnoreCase) >= 0;
                        break;
                    case TextComparisonOperator.LessThan:
                        accept = string.Compare(ctt, Operand, _cultureInfo, CompareOptions.IgnoreCase) < 0;
                        break;
                    case TextComparisonOperator.LessThanOrEqual:
                        accept = string.Compare(ctt, Operand, _cultureInfo, CompareOptions.IgnoreCase) <= 0;
                        break;
                }

                if (Exclusion) accept = !accept; //reverse the whole thing

                return accept;
            }

            /// <summary>
            /// For visual columns, text that starts with "color(" or "image(" in any case loses
            /// those six characters and one trailing ")". Example: "Color(Red)" becomes "Red".
            /// Non-visual text and other visual text are returned unchanged.
            /// </summary>
            private string clean(string textToFilter)
            {
                string ret = textToFilter;
                if (_forVisualColumn)
                {
                    string textToFilterMin = textToFilter.ToLowerInvariant();
                    if (textToFilterMin.StartsWith("color(") || textToFilterMin.StartsWith("image("))
                    {
                        ret = textToFilter.Remove(0, 6);
                        if (ret.EndsWith(")"))
                        {
                            ret = ret.Remove(ret.Length - 1, 1);
                        }
                    }
                }

                return ret;
            }
        }

        private readonly List<TextOperation> _operations = new List<TextOperation>();

        /// <summary>
        /// This constructor always ends valid, because a text operand cannot fail to parse. For the
        /// same reason it takes no list id and logs no parse warning.
        /// </summary>
        public ListTextComparisonFilter(MatchCollection matches, PickerColumn column)
        {
            var cultureInfo = PickerUtil.ParseCulture(column.OverrideFormat.Culture, column);
            var formatCultureInfo = cultureInfo ?? Util.GetPropertyFormattingCulture();

            foreach (Match match in matches)
            {
                var logicalPart = match.Groups["LOGICAL"].Value.ToUpperInvariant();
                var operatorPart = match.Groups["OPERATOR"].Value.ToUpperInvariant();
                var operandPart = match.Groups["OPERAND"].Value.ToUpperInvariant();

                // Must run for every clause, because it may switch the shared logical op to And.
                var isExclusion = UpdateLogicalOpAndGetExclusion(logicalPart);
                // Passed by ref because a clause without an operator has its wildcards stripped
                // from the stored operand.
                var op = getTextComparisonOperator(ref operandPart, operatorPart);

                _operations.Add(new TextOperation(isExclusion, op, operandPart, formatCultureInfo, column.ColumnInfo.IsVisual));
            }

            Valid = true;
        }

        /// <summary>
        /// Single-string form: one Equals clause using the string as given. There is no wildcard
        /// handling and no upper-casing.
        /// </summary>
        public ListTextComparisonFilter(string columnFilter, PickerColumn column)
        {
            var cultureInfo = PickerUtil.ParseCulture(column.OverrideFormat.Culture, column);
            var formatCultureInfo = cultureInfo ?? Util.GetPropertyFormattingCulture();

            var op = TextComparisonOperator.Equals;

            _operations.Add(new TextOperation(false, op, columnFilter, formatCultureInfo, column.ColumnInfo.IsVisual));

            Valid = true;
        }

        /// <summary>
        /// Contains is the default. It is kept when there is no operator and the operand has
        /// wildcards at both ends or neither, and when the operator text is not one of the six
        /// listed symbols.
        /// </summary>
        private TextComparisonOperator getTextComparisonOperator(ref string operandText, string operatorText)
        {
            TextComparisonOperator op = TextComparisonOperator.Contains;

            if (string.IsNullOrEmpty(operatorText))
            {
                //Replace wildcard representations with ours
                var clean = operandText.Replace("*", "%");

                // Examples: "%son" gives EndsWith "SON", "jo*" gives BeginsWith "JO", and "%an%"
                // or plain "an" gives Contains "AN". A wildcard inside the operand stays literal,
                // so "a%b" searches for "A%B".
                if (clean.StartsWith("%") && !clean.EndsWith("%"))
                {
                    op = TextComparisonOperator.EndsWith;
                }
                else if (!clean.StartsWith("%") && clean.EndsWith("%"))
                {
                    op = TextComparisonOperator.BeginsWith;
                }

                //Cut off any leading/trailing wildcard-like string
                operandText = clean.Trim(new[] { '%' });
            }
            else
            {
                //Text only uses the comparison-type operators
                switch (operatorText)
                {
                    // An unlisted operator keeps Contains and leaves the operand untouched,
                    // wildcards included.
                    case "=":
                        op = TextComparisonOperator.Equals;
                        break;
                    case ">":
                        op = TextComparisonOperator.GreaterThan;
                        break;
                    case ">=":
                        op = TextComparisonOperator.GreaterThanOrEqual;
                        break;
                    case "<":
                        op = TextComparisonOperator.LessThan;
                        break;
                    case "<=":
                        op = TextComparisonOperator.LessThanOrEqual;
                        break;
                    case "<>":
                        op = TextComparisonOperator.DoesNotEqual;
                        break;
                }
            }

            return op;
        }

        public override bool Accept(string textToFilter)
        {
            // Null or empty cells are rejected before any clause runs, even for DoesNotEqual or
            // exclusion clauses.
            if (!Valid || string.IsNullOrEmpty(textToFilter)) return false;

            if (_logicalOp == LogicalOp.And)
            {
                return _operations.All(op => op.Accept(textToFilter));
            }

            return _operations.Any(op => op.Accept(textToFilter));
        }
    }
}
