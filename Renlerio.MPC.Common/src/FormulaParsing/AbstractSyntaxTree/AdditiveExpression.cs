namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    using Visitors;
    using System.Diagnostics;

    /// <summary>
    /// AST node for an additive expression, i.e. a series of summations, e.g. a + b - c + d.
    /// </summary>
    /// The operands and operators are ordered in left to right order, e.g.
    /// operators[0] applies to operands[0] and operands[1].
    [DebuggerDisplay("Additive ({Operands.Length} operands)")]
    public sealed class AdditiveExpression : FormulaSyntaxTreeMultiOperationNode<AdditiveOperator>
    {
        /// <summary>
        /// The argument order is (operands, operators), the reverse of the base constructor, which
        /// takes (operators, operands).
        /// </summary>
        public AdditiveExpression(FormulaSyntaxTreeNode[] operands, AdditiveOperator[] operators)
            : base(operators, operands) { }

        public override VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
