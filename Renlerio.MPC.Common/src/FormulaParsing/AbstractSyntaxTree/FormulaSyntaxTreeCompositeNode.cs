namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree {
/// <summary>
/// Base class for AST nodes that are composite nodes (aggregating aspects of the AST).
/// </summary>
public abstract class FormulaSyntaxTreeCompositeNode : FormulaSyntaxTreeNode { }
}
