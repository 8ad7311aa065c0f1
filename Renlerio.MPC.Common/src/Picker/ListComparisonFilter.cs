/*
 * Base for the typed comparison filters. It holds the logical op shared by all clauses of one
 * filter and two helpers that turn upper-cased regex token text into a logical mode and an
 * operator. Subclasses call UpdateLogicalOpAndGetExclusion once per clause. It only ever moves
 * _logicalOp from Or to And, never back, so a single NOT or AND anywhere makes every clause
 * required.
 */
namespace Renlerio.MPC.Common.Picker
{
    internal class ListComparisonFilter : ListFilter
    {
        protected enum LogicalOp
        {
            Or,
            And
        }

        protected enum ListComparisonOperator
        {
            GreaterThan,
            GreaterThanOrEqual,
            LessThan,
            LessThanOrEqual,
            Equals,
            DoesNotEqual
        }

        /// <summary>
        /// Or means clauses without a logical prefix are combined with Any.
        /// </summary>
        protected LogicalOp _logicalOp = LogicalOp.Or;

        /// <summary>
        /// Updates logical op and gets whether this is an exclusion logical op
        /// </summary>
        /// <param name="logicalPart"></param>
        /// <returns></returns>
        protected bool UpdateLogicalOpAndGetExclusion(string logicalPart)
        {
            var exclusion = false;

            // Example: clauses "x" and "NOT y" set And with the second clause excluded, so a value
            // must match x and fail y. An empty or unknown prefix changes nothing and returns
            // false.
            switch (logicalPart)
            {
                case "-":
                case "NOT":
                    _logicalOp = LogicalOp.And;
                    exclusion = true;
                    break;
                case "+":
                case "AND":
                    _logicalOp = LogicalOp.And;
                    break;
            }

            return exclusion;
        }

        /// <summary>
        /// Empty or unknown text falls back to Equals. The boolean filter relies on this to accept
        /// operands given without an operator.
        /// </summary>
        protected ListComparisonOperator GetOperator(string operatorText)
        {
            ListComparisonOperator op = ListComparisonOperator.Equals;

            switch (operatorText)
            {
                case "=":
                    op = ListComparisonOperator.Equals;
                    break;
                case ">":
                    op = ListComparisonOperator.GreaterThan;
                    break;
                case ">=":
                    op = ListComparisonOperator.GreaterThanOrEqual;
                    break;
                case "<":
                    op = ListComparisonOperator.LessThan;
                    break;
                case "<=":
                    op = ListComparisonOperator.LessThanOrEqual;
                    break;
                case "<>":
                    op = ListComparisonOperator.DoesNotEqual;
                    break;
            }

            return op;
        }
    }
}
