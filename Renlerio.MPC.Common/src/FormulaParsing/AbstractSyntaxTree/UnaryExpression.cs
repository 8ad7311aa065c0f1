namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree {
using Renlerio.MPC.Common.FormulaParsing.Visitors;
using System.Diagnostics;

/// <summary>
/// AST node for a unary expression, e.g. -a, +b.
/// </summary>
/// <remarks>Each operand may itself represent a subtree.</remarks>
[DebuggerDisplay("Unary ({UnaryOp})")]
public sealed class UnaryExpression : FormulaSyntaxTreeCompositeNode {

    /// <summary>
    /// Gets the unary operator.
    /// </summary>
    public UnaryOperator UnaryOp { get; }

    /// <summary>
    /// Gets the operand.
    /// </summary>
    /// <remarks>The operand may be a subtree.</remarks>
    public FormulaSyntaxTreeNode Operand { get; }

    /// <summary>
    /// The operand may be any subtree, so -(-a) nests two unary nodes.
    /// </summary>
    public UnaryExpression(UnaryOperator unaryOp, FormulaSyntaxTreeNode operand) {
        UnaryOp = unaryOp;
        Operand = operand;
    }

    public override VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor) {
        return visitor.Visit(this);
    }
}
}
