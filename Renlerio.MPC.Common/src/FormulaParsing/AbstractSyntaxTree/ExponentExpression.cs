namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    using System.Diagnostics;
    using Visitors;

    /// <summary>
    /// AST node for an exponent expression, i.e. a series of exponenentiations,
    /// e.g. a ^ b ^ c.
    /// </summary>
    /// The operands and operators are ordered in left to right order, e.g.
    /// operators[0] applies to operands[0] and operands[1].
    [DebuggerDisplay("Exponent ({Operands.Length} operands)")]
    public sealed class ExponentExpression : FormulaSyntaxTreeMultiOperationNode<ExponentOperator>
    {
        /// <summary>
        /// Parameters are swapped for the base constructor. Operators are stored left to right
        /// whatever the evaluation grouping.
        /// </summary>
        public ExponentExpression(FormulaSyntaxTreeNode[] operands, ExponentOperator[] operators)
            : base(operators, operands) { }

        public override VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
