/*
 * Filters cell text as booleans. Each regex match, or a single filter string, becomes an operation
 * that holds a parsed boolean operand and an exclusion flag. Accept parses the cell text with the
 * same token set and combines the operations with All or Any. The choice between them comes from
 * the logical op that the base class sets while the matches are read. A non-equality operator or
 * an unparseable operand leaves Valid false, and Accept then rejects every value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.Picker
{
    internal class ListBooleanComparisonFilter : ListComparisonFilter
    {
        /// <summary>
        /// One parsed clause: the operand to match and whether its result is inverted.
        /// </summary>
        private class BooleanOperation
        {
            private bool Exclusion { get; set; }

            private bool Operand { get; set; }

            public BooleanOperation(bool isExclusion, bool operand)
            {
                Exclusion = isExclusion;
                Operand = operand;
            }

            /// <summary>
            /// Compares the cell with the operand and then inverts the result for exclusion
            /// clauses. Example: with operand true and exclusion, a cell "N" gives false == true,
            /// which is false, and the inversion makes it true.
            /// </summary>
            public bool Accept(bool boolToFilter)
            {
                var accept = false;

                accept = boolToFilter == Operand;

                if (Exclusion) accept = !accept; //reverse the whole thing

                return accept;
            }
        }

        /// <summary>
        /// Filled in match order. With no matches Valid still ends true, but the logical op stays
        /// Or, and Any over an empty list rejects every cell.
        /// </summary>
        private readonly List<BooleanOperation> _operations = new List<BooleanOperation>();

        public ListBooleanComparisonFilter(MatchCollection matches, PickerColumn column, string listId)
        {
            foreach (Match match in matches)
            {
                // Upper-casing lets the logical switch in the base class and TryBooleanParse match
                // their upper-case cases whatever case the user typed.
                var logicalPart = match.Groups["LOGICAL"].Value.ToUpperInvariant();
                var operatorPart = match.Groups["OPERATOR"].Value.ToUpperInvariant();
                var operandPart = match.Groups["OPERAND"].Value.ToUpperInvariant();

                // A NOT or AND on any clause switches the whole filter to And, so clauses read
                // before it are also combined with All.
                var isExclusion = UpdateLogicalOpAndGetExclusion(logicalPart);
                // An empty or unrecognised operator falls back to Equals, so a bare operand such
                // as "yes" passes the check below.
                var op = GetOperator(operatorPart);

                //Booleans only accept the EQUALS operator
                if (op != ListComparisonOperator.Equals)
                {
                    // Operations added before this clause stay in the list, but Accept checks
                    // Valid first, so none of them is used.
                    Valid = false;
                    return;
                }

                bool boolOperand;
                if (TryBooleanParse(operandPart, out boolOperand))
                {
                    _operations.Add(new BooleanOperation(isExclusion, boolOperand));
                }
                else
                {
                    ListPickerUtil.LogFilterOperandParseWarning(listId, column, operandPart);
                    Valid = false;
                    return;
                }
            }

            // Reached only when every match produced an operation.
            Valid = true;
        }

        /// <summary>
        /// Treats the whole string as one equality clause with no exclusion, and the logical op
        /// stays Or.
        /// </summary>
        public ListBooleanComparisonFilter(string columnFilter, PickerColumn column, string listId)
        {
            bool boolOperand;
            if (TryBooleanParse(columnFilter, out boolOperand))
            {
                _operations.Add(new BooleanOperation(false, boolOperand));
                Valid = true;
            }
            else
            {
                ListPickerUtil.LogFilterOperandParseWarning(listId, column, columnFilter);
                Valid = false;
            }
        }

        /// <summary>
        /// Only the ten listed tokens parse, compared after upper-casing, so "yes" and "Yes" both
        /// give true. Anything else, including an empty string, returns false.
        /// </summary>
        private bool TryBooleanParse(string value, out bool result)
        {
            var cleanedUp = value.ToUpperInvariant();
            switch (cleanedUp)
            {
                case "0":
                case "FALSE":
                case "F":
                case "NO":
                case "N":
                    result = false;
                    return true;
                case "1":
                case "TRUE":
                case "T":
                case "YES":
                case "Y":
                    result = true;
                    return true;
            }

            result = false;
            return false;
        }

        /// <summary>
        /// Null, empty or unparseable cell text is rejected before any clause runs, so even an
        /// exclusion clause such as NOT true does not accept "maybe".
        /// </summary>
        public override bool Accept(string textToFilter)
        {
            if (!Valid || string.IsNullOrEmpty(textToFilter)) return false;

            bool boolToFilter;
            if (!TryBooleanParse(textToFilter, out boolToFilter))
                return false;

            if (_logicalOp == LogicalOp.And)
            {
                return _operations.All(op => op.Accept(boolToFilter));
            }

            return _operations.Any(op => op.Accept(boolToFilter));
        }
    }
}
