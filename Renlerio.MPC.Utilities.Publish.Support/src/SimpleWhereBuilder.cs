/*
 * Joins SQL conditions into one WHERE clause, wrapping each in parentheses and separating them
 * with AND or OR, chosen once at construction.
 */
using System.Text;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    internal sealed class SimpleWhereBuilder
    {
        private readonly StringBuilder _sb;
        private readonly string _operatorPhrase;

        public SimpleWhereBuilder(bool useOrOperator)
        {
            _sb = new StringBuilder();
            // The operator is fixed for the builder's life; combining AND with OR needs nesting
            // inside one expression.
            _operatorPhrase = (useOrOperator ? " OR " : " AND ");
        }

        /// <summary>
        /// Always joins with AND: new SimpleWhereBuilder("a = 1", "b = 2") gives "WHERE (a = 1) AND
        /// (b = 2)".
        /// </summary>
        public SimpleWhereBuilder(params string[] expressions)
        {
            _sb = new StringBuilder();
            _operatorPhrase = " AND ";

            foreach (var e in expressions)
            {
                AppendExpression(e);
            }
        }

        public void AppendExpression(string expression)
        {
            // The first expression opens the clause and later ones are prefixed by the operator.
            // With no expressions, ToString is empty.
            if (_sb.Length == 0)
            {
                _sb.Append("WHERE ");
            }
            else
            {
                _sb.Append(_operatorPhrase);
            }

            _sb.Append(string.Format("({0})", expression));
        }

        public override string ToString()
        {
            return _sb.ToString();
        }
    }
}
