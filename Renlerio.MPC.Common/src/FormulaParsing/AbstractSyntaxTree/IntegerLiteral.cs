/*
 * Leaf node that keeps an integer literal's raw source text, unparsed, in Value; Accept routes any
 * visitor to its IntegerLiteral overload.
 */
namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    using System.Diagnostics;
    using Visitors;

    /// <summary>
    /// AST node for an integer literal value.
    /// </summary>
    [DebuggerDisplay("Integer: {Value}")]
    public sealed class IntegerLiteral : FormulaSyntaxTreeLeafNode
    {
        public IntegerLiteral(string value) : base(value) { }

        public override VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
