using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.Picker.UserFilter
{
    /// <summary>
    /// Date and time column filter; the operands and string values are both normalized to the
    /// column format before comparison.
    /// </summary>
    internal class DateTimeComparisonFilter : ComparisonFilter
	{
        #region Fields

        private readonly PickerColumnInfo _columnInfo;
        private readonly List<DateTimeOperation> _operations = new List<DateTimeOperation>();

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs the filter from the regex matches.
		/// </summary>
		/// <param name="defaultLogicalOperator">
		/// If the default operator is AND, all filters must return true, else any filter accepts.
		/// </param>
		/// <param name="matches">
		/// The regex matches object returned from the <see cref="ComparisonFilter"/>.BuildFilterMatchCollection() method.
		/// </param>
		/// <param name="column">
		/// The picker column to create a filter on.
		/// </param>
		/// <param name="listId">
		/// Unique id of the list. Used for logging purposes only.
		/// </param>
		public DateTimeComparisonFilter(LogicalOp defaultLogicalOperator, MatchCollection matches, PickerColumn column, string listId = null) : base(defaultLogicalOperator)
		{
            _columnInfo = column.ColumnInfo;

            foreach (Match m in matches)
            {
                var logicalOp = m.Groups["LOGICAL"].Value.ToUpperInvariant();
                var strOp = m.Groups["OPERATOR"].Value.ToUpperInvariant();
                var strOperand = m.Groups["OPERAND"].Value.ToUpperInvariant();
                var isExclusion = UpdateLogicalOpAndGetExclusion(logicalOp);

                var op = GetOperator(strOp);

                DateTime operand;
                // The operand is parsed with the current culture, as are values in Accept(string).
                if (!DateTime.TryParse(strOperand, out operand))
                {
                    ListPickerUtil.LogFilterOperandParseWarning(listId, column, strOperand);
                    Valid = false;
                    return;
                }
                // Updates the "Date & Time" filter to convert the operand to the internal DateTime format.
                operand = configureDateTime(operand);

                _operations.Add(new DateTimeOperation(isExclusion, op, operand));
            }

			Valid = true;
        }

        /// <summary>
        /// Constructs the filter as a default (AND, =) filter.
        /// </summary>
        /// <param name="defaultLogicalOperator">
        /// If the default operator is AND, all filters must return true, else any filter accepts.
        /// </param>
        /// <param name="columnFilter">
        /// The text to parse the filter from.
        /// </param>
        /// <param name="column">
        /// The picker column to create a filter on.
        /// </param>
        /// <param name="listId">
        /// Unique id of the list. Used for logging purposes only.
        /// </param>
        public DateTimeComparisonFilter(LogicalOp defaultLogicalOperator, string columnFilter, PickerColumn column, string listId = null) : base (defaultLogicalOperator)
        {
            _columnInfo = column.ColumnInfo;

            DateTime result;
            if (!DateTime.TryParse(columnFilter, out result))
            {
                ListPickerUtil.LogFilterOperandParseWarning(listId, column, columnFilter);
                Valid = false;
                return;
            }

            result = configureDateTime(result);
            _operations.Add(new DateTimeOperation(false, ListComparisonOperator.Equals, result));
            Valid = true;
        }
        #endregion

        private DateTime configureDateTime(DateTime dt)
        {
            // Time-only columns are pinned to 30 December 1899 plus the time of day, so only the
            // time is compared.
            if (_columnInfo.HasTimeFormat && !_columnInfo.HasDateFormat)
            {
                return new DateTime(1899, 12, 30) + dt.TimeOfDay;
            }
            else if (!_columnInfo.HasTimeFormat && _columnInfo.HasDateFormat)
            {
                // Date-only columns drop the time so equality matches any time on that day.
                return dt.Date;
            }

            return dt;
        }

		#region ComparisonFilter Implementation

		/// <summary>
		/// Filters the string value.
		/// </summary>
		public override bool Accept(string value)
        {
            DateTime dtFromString;
            return Valid &&
                !string.IsNullOrEmpty(value) &&
                DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out dtFromString) &&
                accept(configureDateTime(dtFromString));
        }

		/// <summary>
		/// Filters the object value.
		/// </summary>
		public override bool Accept(object value)
        {
            return Valid &&
                value != null &&
                accept((DateTime)value);
        }

        private bool accept(DateTime value)
        {
            return _logicalOp == LogicalOp.And ?
            _operations.All(op => op.Accept(value)) :
            _operations.Any(op => op.Accept(value));
        }

        #endregion

        private class DateTimeOperation
        {
            private bool Exclusion { get; }
            private ListComparisonOperator Operator { get; }
            private DateTime Operand { get; }

            public DateTimeOperation(bool isExclusion, ListComparisonOperator op, DateTime operand)
            {
                Exclusion = isExclusion;
                Operator = op;
                Operand = operand;
            }

            public bool Accept (DateTime dateTimeToFilter)
            {
                var result = false;

                // An operator not listed leaves the result false before any exclusion is applied.
                switch(Operator)
                {
                    case ListComparisonOperator.Equals:
                        result = dateTimeToFilter == Operand;
                        break;
                    case ListComparisonOperator.GreaterThan:
                        result = dateTimeToFilter > Operand;
                        break;
                    case ListComparisonOperator.GreaterThanOrEqual:
                        result = dateTimeToFilter >= Operand;
                        break;
                    case ListComparisonOperator.LessThan:
                        result = dateTimeToFilter < Operand;
                        break;
                    case ListComparisonOperator.LessThanOrEqual:
                        result = dateTimeToFilter <= Operand;
                        break;
                    case ListComparisonOperator.DoesNotEqual:
                        result = dateTimeToFilter != Operand;
                        break;
                }

                if (Exclusion) result = !result;

                return result;
            }
        }
    }
}
