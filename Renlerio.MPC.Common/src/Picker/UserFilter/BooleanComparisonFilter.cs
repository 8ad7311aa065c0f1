using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.Picker.UserFilter
{
    /// <summary>
    /// Boolean column filter allowing only equality tests, combined with AND or OR across
    /// operations.
    /// </summary>
    internal class BooleanComparisonFilter : ComparisonFilter
    {
        #region Fields

        private readonly List<BooleanOperation> _operations = new List<BooleanOperation>();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs the filter from the regex matches.
        /// </summary>
        /// <param name="defaultLogicalOperand">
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
        public BooleanComparisonFilter(LogicalOp defaultLogicalOperand, MatchCollection matches, PickerColumn column, string listId = null) : base(defaultLogicalOperand)
        {
            foreach (Match m in matches)
            {
                var logicalOp = m.Groups["LOGICAL"].Value.ToUpperInvariant();
                var strOp = m.Groups["OPERATOR"].Value.ToUpperInvariant();
                var strOperand = m.Groups["OPERAND"].Value.ToUpperInvariant();
                var isExclusion = UpdateLogicalOpAndGetExclusion(logicalOp);

                var op = GetOperator(strOp);
                // Any operator other than equals makes the whole filter invalid, and it then
                // accepts nothing.
                if (op != ListComparisonOperator.Equals)
                {
                    Valid = false;
                    return;
                }

                var operand = false;
                if (!tryBooleanParse(strOperand, out operand))
                {
                    ListPickerUtil.LogFilterOperandParseWarning(listId, column, strOperand);
                    Valid = false;
                    return;
                }

                // Exclusion reverses the test, so a negated true also matches false.
                _operations.Add(new BooleanOperation(isExclusion, operand));
            }

            Valid = true;
        }

        /// <summary>
        /// Constructs the filter as a default (AND, =) filter.
        /// </summary>
        /// <param name="defaultLogicalOp">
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
        public BooleanComparisonFilter(LogicalOp defaultLogicalOp, string columnFilter, PickerColumn column, string listId = null) : base(defaultLogicalOp)
        {
            var b = false;
            if (!tryBooleanParse(columnFilter, out b))
            {
                ListPickerUtil.LogFilterOperandParseWarning(listId, column, columnFilter);
                Valid = false;
                return;
            }

            _operations.Add(new BooleanOperation(false, b));
            Valid = true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Case-insensitive; accepts 0, 1, true, false, t, f, yes, no, y and n. Anything else fails
        /// with result false.
        /// </summary>
        private bool tryBooleanParse(string value, out bool result)
        {
            switch(value.ToUpperInvariant())
            {
                case "0":
                case "FALSE":
                case "F":
                case "NO":
                case "N":
                    result = false; return true;
                case "1":
                case "TRUE":
                case "T":
                case "YES":
                case "Y":
                    result = true; return true;
                default:
                    result = false; return false;
            }
        }
        #endregion

        #region ComparisonFilter Implementation

        /// <summary>
        /// Filters the string value.
        /// </summary>
        public override bool Accept(string value)
        {	
            var val = false;
            // An empty or unparseable value is never accepted, even by an exclusion.
            return Valid &&
                !string.IsNullOrEmpty(value) &&
                tryBooleanParse(value, out val) &&
                accept(val);
        }

        /// <summary>
        /// Filters the object value.
        /// </summary>
        public override bool Accept(object value)
        {
            // The value must be a boxed bool; other types throw on the cast.
            return Valid &&
                value != null &&
                accept((bool)value);
        }

        private bool accept(bool value)
        {
            return _logicalOp == LogicalOp.And ?
                _operations.All(op => op.Accept(value)) :
                _operations.Any(op => op.Accept(value));
        }

        #endregion

        private class BooleanOperation
        {
            private bool Exclusion { get; }
            private bool Operand { get; }

            public BooleanOperation(bool isExclusion, bool operand)
            {
                Exclusion = isExclusion;
                Operand = operand;
            }

            public bool Accept (bool boolToFilter)
            {
                var result = boolToFilter == Operand;
                if (Exclusion) result = !result;

                return result;
            }
        }
    }
}
