/*
 * Leaf node carrying no text: Value is always null, and Accept dispatches to the visitor's
 * EmptyArgument overload.
 */
namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    using Visitors;

    public sealed class EmptyArgument : FormulaSyntaxTreeLeafNode
    {
        public EmptyArgument() : base(null) { }

        public override VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
