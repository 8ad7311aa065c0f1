/*
 * Leaf node that keeps a Boolean literal's raw source text, unparsed, in Value; Accept routes any
 * visitor to its BooleanLiteral overload.
 */
namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    using Visitors;
    using System.Diagnostics;

    /// <summary>
    /// AST node for a Boolean literal value.
    /// </summary>
    [DebuggerDisplay("Boolean: {Value}")]
    public sealed class BooleanLiteral : FormulaSyntaxTreeLeafNode
    {
        public BooleanLiteral(string value) : base(value) { }

        public override VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
