/*
 * Filters cell text as dates and times. Operands are read with DateTime.TryParse under the current
 * culture and normalised by configureDateTime using the column's date and time format flags. Each
 * one is then stored with its operator and exclusion flag. Accept parses and normalises the cell
 * text in the same way and combines the operations with All or Any. The normalisation makes
 * time-only columns compare only the time of day and date-only columns compare only the date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.Picker
{
    internal class ListDateTimeComparisonFilter : ListComparisonFilter
    {
        /// <summary>
        /// One parsed clause: operator, normalised operand and whether the result is inverted.
        /// </summary>
        private class DateTimeOperation
        {
            private bool Exclusion { get; set; }

            private ListComparisonOperator Operator { get; set; }

            private DateTime Operand { get; set; }

            public DateTimeOperation(bool isExclusion, ListComparisonOperator op, DateTime operand)
            {
                Exclusion = isExclusion;
                Operator = op;
                Operand = operand;
            }

            /// <summary>
            /// Applies the operator and then inverts for exclusion. Example: with GreaterThan and
            /// exclusion, a cell later than the operand gives true, which becomes false, so only
            /// cells at or before the operand pass.
            /// </summary>
            public bool Accept(DateTime dateTimeToFilter)
            {
                var accept = false;

                switch (Operator)
                {
                    case ListComparisonOperator.Equals:
                        accept = (dateTimeToFilter == Operand);
                        break;
                    case ListComparisonOperator.GreaterThan:
                        accept = (dateTimeToFilter > Operand);
                        break;
                    case ListComparisonOperator.GreaterThanOrEqual:
                        accept = (dateTimeToFilter >= Operand);
                        break;
                    case ListComparisonOperator.LessThan:
                        accept = (dateTimeToFilter < Operand);
                        break;
                    case ListComparisonOperator.LessThanOrEqual:
                        accept = (dateTimeToFilter <= Operand);
                        break;
                    case ListComparisonOperator.DoesNotEqual:
                        accept = (dateTimeToFilter != Operand);
                        break;
                }

                if (Exclusion) accept = !accept; //reverse the whole thing

                return accept;
            }
        }

        /// <summary>
        /// configureDateTime reads this on every call, so both constructors assign it before
        /// parsing any operand.
        /// </summary>
        private readonly PickerColumnInfo _columnInfo;
        private readonly List<DateTimeOperation> _operations = new List<DateTimeOperation>();

        public ListDateTimeComparisonFilter(MatchCollection matches, PickerColumn column, string listId)
        {
            _columnInfo = column.ColumnInfo;

            foreach (Match match in matches)
            {
                var logicalPart = match.Groups["LOGICAL"].Value.ToUpperInvariant();
                var operatorPart = match.Groups["OPERATOR"].Value.ToUpperInvariant();
                var operandPart = match.Groups["OPERAND"].Value.ToUpperInvariant();

                // Must run for every clause, because it may switch the shared logical op to And.
                var isExclusion = UpdateLogicalOpAndGetExclusion(logicalPart);
                var op = GetOperator(operatorPart);

                DateTime dateOperand;
                // Operands go through the current culture, as does cell text in Accept.
                // Both must read the same way for matches to line up.
                if (DateTime.TryParse(operandPart, out dateOperand))
                {
                    // Operands are normalised the same way as cell values in Accept, so the two
                    // compare like with like.
                    dateOperand = configureDateTime(dateOperand);
                    _operations.Add(new DateTimeOperation(isExclusion, op, dateOperand));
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
        /// Single-string form: one Equals clause, so only a cell whose normalised value is the same
        /// instant passes.
        /// </summary>
        public ListDateTimeComparisonFilter(string columnFilter, PickerColumn column, string listId)
        {
            _columnInfo = column.ColumnInfo;

            var op = ListComparisonOperator.Equals;

            DateTime dateOperand;
            if (DateTime.TryParse(columnFilter, out dateOperand))
            {
                dateOperand = configureDateTime(dateOperand);
                _operations.Add(new DateTimeOperation(false, op, dateOperand));
                Valid = true;
            }
            else
            {
                ListPickerUtil.LogFilterOperandParseWarning(listId, column, columnFilter);
                Valid = false;
            }
        }

        /// <summary>
        /// Time-only column: the date part is replaced by a fixed base date, so two values with the
        /// same time on different days compare equal. Date-only column: the time is dropped, so
        /// 14:30 on a day equals midnight of that day. When both flags or neither are set, the
        /// value is unchanged.
        /// </summary>
        private DateTime configureDateTime(DateTime dt)
        {
            if (_columnInfo.HasTimeFormat && !_columnInfo.HasDateFormat)
            {
                return new DateTime(1899, 12, 30) + dt.TimeOfDay;
            }
            else if (!_columnInfo.HasTimeFormat && _columnInfo.HasDateFormat)
            {
                return dt.Date;
            }
            else
            {
                return dt;
            }
        }

        public override bool Accept(string textToFilter)
        {
            if (!Valid || string.IsNullOrEmpty(textToFilter)) return false;

            DateTime dateTimeToFilter;
            // NoCurrentDateDefault makes time-only text get the earliest DateTime date instead of
            // today. For time-only columns configureDateTime then replaces that date anyway.
            if (!DateTime.TryParse(textToFilter, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault,
                    out dateTimeToFilter))
                return false;
            dateTimeToFilter = configureDateTime(dateTimeToFilter);
            // With no operations, Any returns false, so the cell is rejected.
            if (_logicalOp == LogicalOp.And)
            {
                return _operations.All(op => op.Accept(dateTimeToFilter));
            }

            return _operations.Any(op => op.Accept(dateTimeToFilter));
        }
    }
}
