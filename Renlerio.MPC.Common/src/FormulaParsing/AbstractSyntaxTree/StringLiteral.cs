/*
 * Leaf node for a string literal whose Value still includes its enclosing delimiters; InnerValue,
 * also used by the debugger display, strips them.
 */
namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    using System.Diagnostics;
    using Visitors;

    /// <summary>
    /// AST node for a string literal value.
    /// </summary>
    [DebuggerDisplay("String: {InnerValue}")]
    public sealed class StringLiteral : FormulaSyntaxTreeLeafNode
    {
        public StringLiteral(string value) : base(value) { }

        /// <summary>
        /// Drops the first and last character, e.g. a quoted four-character Value holding ab gives
        /// Substring(1, 2) = ab; a Value shorter than two characters makes Substring throw.
        /// </summary>
        public string InnerValue => Value.Substring(1, Value.Length - 2);

        public override VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
