namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    /// <summary>
    /// Base class for AST nodes that represent literal values.
    /// </summary>
    public abstract class FormulaSyntaxTreeLeafNode : FormulaSyntaxTreeNode
    {
        /// <summary>
        /// Gets the literal value.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Value holds the literal's source text as a string, not a converted value.
        /// </summary>
        protected FormulaSyntaxTreeLeafNode(string value) {
            Value = value;
        }
    }
}
