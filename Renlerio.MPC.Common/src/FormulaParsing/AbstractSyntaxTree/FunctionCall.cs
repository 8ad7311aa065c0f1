namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree {
using Renlerio.MPC.Common.FormulaParsing.Visitors;
using System.Diagnostics;

/// <summary>
/// AST node for a function call, e.g. FORMAT(1.242323L, "$#,###.00").
/// </summary>
[DebuggerDisplay("FunctionCall ({FunctionName}, {Args.Length} args)")]
public sealed class FunctionCall : FormulaSyntaxTreeCompositeNode {

    /// <summary>
    /// Gets the name of the function.
    /// </summary>
    public string FunctionName { get; }

    /// <summary>
    /// Gets the arguments to the function.
    /// </summary>
    public FormulaSyntaxTreeNode[] Args { get; }

    /// <summary>
    /// Args keeps empty positions as EmptyArgument nodes, so Args.Length counts every position the
    /// caller wrote.
    /// </summary>
    public FunctionCall(string functionName, FormulaSyntaxTreeNode[] args) {
        FunctionName = functionName;
        Args = args;
    }

    public override VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor) {
        return visitor.Visit(this);
    }
}
}
