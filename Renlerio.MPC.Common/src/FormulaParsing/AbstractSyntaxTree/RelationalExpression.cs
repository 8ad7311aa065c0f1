namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree {
using Renlerio.MPC.Common.FormulaParsing.Visitors;
using System.Diagnostics;

/// <summary>
/// AST node for a relational (boolean) expression, e.g. 5 > 3, "a" = "b".
/// </summary>
/// The left-hand and right-hand operands may themselves represent subtrees.
[DebuggerDisplay("Relational ({RelOp})")]
public sealed class RelationalExpression : FormulaSyntaxTreeCompositeNode {

    /// <summary>
    /// Gets the relational operator.
    /// </summary>
    public RelationalOperator RelOp { get; }

    /// <summary>
    /// Gets the left operand.
    /// </summary>
    /// The left operand may itself be a subtree.
    public FormulaSyntaxTreeNode Left { get; }

    /// <summary>
    /// Gets the right operand.
    /// </summary>
    /// The right operand may itself be a subtree.
    public FormulaSyntaxTreeNode Right { get; }

    /// <summary>
    /// Only one operator and two operands: a chain like a &lt; b &lt; c must be represented by
    /// nesting these nodes.
    /// </summary>
    public RelationalExpression(RelationalOperator relOp, FormulaSyntaxTreeNode left, FormulaSyntaxTreeNode right) {
        RelOp = relOp;
        Left = left;
        Right = right;
    }

    /// <summary>
    /// Visitors must visit Left and Right themselves. The base checker visits Left before Right.
    /// </summary>
    public override VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor) {
        return visitor.Visit(this);
    }
}
}
