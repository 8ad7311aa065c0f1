/*
 * Filters cell text as numbers. The culture comes from the column's override format, or from the
 * property formatting culture when that yields null. The same culture reads both operands and cell
 * text, so decimal and group separators are interpreted consistently. Each regex match becomes an
 * operation with operator, operand and exclusion flag. Accept parses the cell and combines the
 * operations with All or Any as set by the base class.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using static Renlerio.MPC.Common.StateManagement.UserState;

namespace Renlerio.MPC.Common.Picker
{
    internal class ListNumericComparisonFilter : ListComparisonFilter
    {
        /// <summary>
        /// One parsed clause: operator, double operand and whether the result is inverted.
        /// </summary>
        private class NumericOperation
        {
            private bool Exclusion { get; set; }

            private ListComparisonOperator Operator { get; set; }

            private double Operand { get; set; }

            public NumericOperation(bool isExclusion, ListComparisonOperator op, double operand)
            {
                Exclusion = isExclusion;
                Operator = op;
                Operand = operand;
            }

            /// <summary>
            /// Equality is exact double comparison; "0.1" and "0.10" parse to the same double and
            /// match. Exclusion inverts the result, so NOT &lt;&gt;5 accepts only 5.
            /// </summary>
            public bool Accept(double numberToFilter)
            {
                var accept = false;

                switch (Operator)
                {
                    case ListComparisonOperator.Equals:
                        accept = (numberToFilter == Operand);
                        break;
                    case ListComparisonOperator.GreaterThan:
                        accept = (numberToFilter > Operand);
                        break;
                    case ListComparisonOperator.GreaterThanOrEqual:
                        accept = (numberToFilter >= Operand);
                        break;
                    case ListComparisonOperator.LessThan:
                        accept = (numberToFilter < Operand);
                        break;
                    case ListComparisonOperator.LessThanOrEqual:
                        accept = (numberToFilter <= Operand);
                        break;
                    case ListComparisonOperator.DoesNotEqual:
                        accept = (numberToFilter != Operand);
                        break;
                }

                if (Exclusion) accept = !accept; //reverse the whole thing

                return accept;
            }
        }

        /// <summary>
        /// Shared by construction and Accept so both sides parse with identical rules.
        /// </summary>
        private readonly CultureInfo _cultureInfo;
        private readonly List<NumericOperation> _operations = new List<NumericOperation>();

        public ListNumericComparisonFilter(MatchCollection matches, PickerColumn column, string listId)
        {
            var cultureInfo = PickerUtil.ParseCulture(column.OverrideFormat.Culture, column);
            _cultureInfo = cultureInfo ?? Util.GetPropertyFormattingCulture();

            foreach (Match match in matches)
            {
                var logicalPart = match.Groups["LOGICAL"].Value.ToUpperInvariant();
                var operatorPart = match.Groups["OPERATOR"].Value.ToUpperInvariant();
                // Upper-casing leaves digits and separators unchanged.
                var operandPart = match.Groups["OPERAND"].Value.ToUpperInvariant();

                // Must run for every clause, because it may switch the shared logical op to And.
                var isExclusion = UpdateLogicalOpAndGetExclusion(logicalPart);
                var op = GetOperator(operatorPart);

                double numOperand;
                // NumberStyles.Any allows currency symbols, group separators, exponents, signs and
                // parentheses. Under an en-US culture "(1,000)" parses as -1000.
                if (double.TryParse(operandPart, NumberStyles.Any, _cultureInfo, out numOperand))
                {
                    _operations.Add(new NumericOperation(isExclusion, op, numOperand));
                }
                else
                {
                    ListPickerUtil.LogFilterOperandParseWarning(listId, column, operandPart);
                    Valid = false;
                    return;
                }
            }

            Valid = true;
        }

        /// <summary>
        /// Single-string form: one Equals clause with no exclusion.
        /// </summary>
        public ListNumericComparisonFilter(string columnFilter, PickerColumn column, string listId)
        {
            var cultureInfo = PickerUtil.ParseCulture(column.OverrideFormat.Culture, column);
            _cultureInfo = cultureInfo ?? Util.GetPropertyFormattingCulture();

            var op = ListComparisonOperator.Equals;

            double numOperand;
            if (double.TryParse(columnFilter, NumberStyles.Any, _cultureInfo, out numOperand))
            {
                _operations.Add(new NumericOperation(false, op, numOperand));
                Valid = true;
            }
            else
            {
                ListPickerUtil.LogFilterOperandParseWarning(listId, column, columnFilter);
                Valid = false;
            }
        }

        public override bool Accept(string textToFilter)
        {
            // Null or empty text is rejected before parsing.
            if (!Valid || string.IsNullOrEmpty(textToFilter)) return false;

            double numberToFilter;
            // Unparseable text is rejected before the clauses run, so exclusion clauses never
            // accept non-numeric cells.
            if (!double.TryParse(textToFilter, NumberStyles.Any, _cultureInfo, out numberToFilter))
                return false;

            if (_logicalOp == LogicalOp.And)
            {
                return _operations.All(op => op.Accept(numberToFilter));
            }

            return _operations.Any(op => op.Accept(numberToFilter));
        }
    }
}
