namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree {
using Renlerio.MPC.Common.FormulaParsing.Visitors;
using System.Diagnostics;

/// <summary>
/// AST node for a multiplicative expression, i.e. a series of multiplications or divisions,
/// e.g. a * b / c * d.
/// </summary>
/// The operands and operators are ordered in left to right order, e.g.
/// operators[0] applies to operands[0] and operands[1].
[DebuggerDisplay("Multiplicative ({Operands.Length} operands)")]
public sealed class MultiplicativeExpression : FormulaSyntaxTreeMultiOperationNode<MultiplicativeOperator> {

    /// <summary>
    /// Takes operands first, then operators; they are swapped when passed to the base constructor.
    /// </summary>
    public MultiplicativeExpression(FormulaSyntaxTreeNode[] operands, MultiplicativeOperator[] operators)
        : base(operators, operands) { }

    public override VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor) {
        return visitor.Visit(this);
    }
}
}
