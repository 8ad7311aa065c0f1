/*
 * Leaf node that keeps a floating-point literal's raw source text, unparsed, in Value; Accept
 * routes any visitor to its FloatingLiteral overload.
 */
namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    using Visitors;
    using System.Diagnostics;

    /// <summary>
    /// AST node for an floating-point literal value.
    /// </summary>
    [DebuggerDisplay("Floating: {Value}")]
    public sealed class FloatingLiteral : FormulaSyntaxTreeLeafNode
    {
        public FloatingLiteral(string value) : base(value) { }

        public override VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
