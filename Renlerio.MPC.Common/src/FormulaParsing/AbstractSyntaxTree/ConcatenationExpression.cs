namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree {
using Renlerio.MPC.Common.FormulaParsing.Visitors;
using System.Diagnostics;

/// <summary>
/// AST node for a concatenation expression, e.g. "a" & "b".
/// </summary>
/// <remarks>Each operand may itself represent a subtree.</remarks>
[DebuggerDisplay("Concatenation ({Operands.Length} operands)")]
public sealed class ConcatenationExpression : FormulaSyntaxTreeCompositeNode {

    /// <summary>
    /// Gets the operands.
    /// </summary>
    /// <remarks>Each operand may itself be a subtree.</remarks>
    public FormulaSyntaxTreeNode[] Operands { get; }

    /// <summary>
    /// Unlike the arithmetic nodes, no operator array is kept, because the only operator is
    /// "&amp;".
    /// </summary>
    public ConcatenationExpression(FormulaSyntaxTreeNode[] operands) {
        Operands = operands;
    }

    public override VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor) {
        return visitor.Visit(this);
    }
}
}
