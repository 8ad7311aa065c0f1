namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree {
using Renlerio.MPC.Common.FormulaParsing.Visitors;

/// <summary>
/// The base class for a node in the Formula Abstract Syntax Tree object model.
/// </summary>
public abstract class FormulaSyntaxTreeNode : IVisitable<IFormulaSyntaxTreeVisitor> {
    /// <summary>
    /// Each concrete node dispatches to the matching Visit overload, which is how visitors select
    /// behaviour by node type.
    /// </summary>
    public abstract VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor);
}
}
