using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Picker.UserFilter
{
	/// <summary>
	/// Numeric column filter; values are compared as double using the column culture, falling back
	/// to the user formatting culture.
	/// </summary>
	internal class NumericComparisonFilter : ComparisonFilter
	{
		#region Fields

        private readonly CultureInfo _cultureInfo;
        private readonly List<NumericOperation> _operations = new List<NumericOperation>();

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
		public NumericComparisonFilter(LogicalOp defaultLogicalOperator, MatchCollection matches, PickerColumn column, string listId = null) : base(defaultLogicalOperator)
		{
            var fmtCulture = column.OverrideFormat.Culture;
            var parsedCulture = PickerUtil.ParseCulture(fmtCulture, column);
            // The same culture parses both the filter operands and string values, so decimal and
            // group separators agree.
            _cultureInfo = parsedCulture ?? UserState.Util.GetPropertyFormattingCulture();

            foreach (Match m in matches)
            {
                var logicalOp = m.Groups["LOGICAL"].Value.ToUpperInvariant();
                var strOp = m.Groups["OPERATOR"].Value.ToUpperInvariant();
                var strOperand = m.Groups["OPERAND"].Value.ToUpperInvariant();
                var isExclusion = UpdateLogicalOpAndGetExclusion(logicalOp);

                var op = GetOperator(strOp);
                double operand;
                // NumberStyles.Any allows currency symbols, thousands separators, parentheses and
                // exponents in operands.
                if (!double.TryParse(strOperand, NumberStyles.Any, _cultureInfo, out operand))
                {
                    ListPickerUtil.LogFilterOperandParseWarning(listId, column, strOperand);
                    Valid = false;
                    return;
                }

                _operations.Add(new NumericOperation(isExclusion, op, operand));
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
        public NumericComparisonFilter(LogicalOp defaultLogicalOperator, string columnFilter, PickerColumn column, string listId = null) : base(defaultLogicalOperator)
        {
            var fmtCulture = column.OverrideFormat.Culture;
            var parsedCulture = PickerUtil.ParseCulture(fmtCulture, column);
            _cultureInfo = parsedCulture ?? UserState.Util.GetPropertyFormattingCulture();

            double val;
            if (!double.TryParse(columnFilter, NumberStyles.Any, _cultureInfo, out val))
            {
                ListPickerUtil.LogFilterOperandParseWarning(listId, column, columnFilter);
                Valid = false;
                return;
            }
            _operations.Add(new NumericOperation(false, ListComparisonOperator.Equals, val));
            Valid = true;
        }
		#endregion

		#region ComparisonFilter Implementation

		/// <summary>
		/// Filters the string value.
		/// </summary>
		public override bool Accept(string value)
        {
            double val;
            return Valid &&
                !string.IsNullOrEmpty(value) &&
                double.TryParse(value, NumberStyles.Any, _cultureInfo, out val) &&
                accept(val);
        }

		/// <summary>
		/// Filters the object value.
		/// </summary>
		public override bool Accept(object value)
        {
            if (!Valid || value == null) return false;

            double dblValue;
            try
            {
                dblValue = Convert.ToDouble(value);              // handles all numeric types, including short, int and byte
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                return false;
            }
            return accept(dblValue);
        }

        private bool accept(double value)
        {
            return _logicalOp == LogicalOp.And ?
                _operations.All(op => op.Accept(value)) :
                _operations.Any(op => op.Accept(value));
        }

        #endregion

        private class NumericOperation
        {
            private bool Exclusion { get; }
            private ListComparisonOperator Operator { get; }
            private double Operand { get; }

            public NumericOperation(bool isExclusion, ListComparisonOperator op, double operand)
            {
                Exclusion = isExclusion;
                Operator = op;
                Operand = operand;
            }

            public bool Accept (double numberToFilter)
            {
                var result = false;

                switch(Operator)
                {
                    case ListComparisonOperator.Equals:
                        // Exact double equality, so values converted from decimals may fail an
                        // equals test by rounding.
                        result = numberToFilter == Operand;
                        break;
                    case ListComparisonOperator.GreaterThan:
                        result = numberToFilter > Operand;
                        break;
                    case ListComparisonOperator.GreaterThanOrEqual:
                        result = numberToFilter >= Operand;
                        break;
                    case ListComparisonOperator.LessThan:
                        result = numberToFilter < Operand;
                        break;
                    case ListComparisonOperator.LessThanOrEqual:
                        result = numberToFilter <= Operand;
                        break;
                    case ListComparisonOperator.DoesNotEqual:
                        result = numberToFilter != Operand;
                        break;
                }

                if (Exclusion) result = !result;

                return result;
            }
        }
	}
}
