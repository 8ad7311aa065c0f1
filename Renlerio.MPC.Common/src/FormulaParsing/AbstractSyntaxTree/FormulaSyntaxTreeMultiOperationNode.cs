namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    /// <summary>
    /// Common base class for nodes that potentially have multiple operands, e.g. concatenation,
    /// multiplication, and summation.
    /// </summary>
    public abstract class FormulaSyntaxTreeMultiOperationNode<T> : FormulaSyntaxTreeCompositeNode
    {
        /// <summary>
        /// Gets the operators.
        /// </summary>
        public T[] Operators { get; }

        /// <summary>
        /// Gets the operands.
        /// </summary>
        /// The operands in this collection may themselves be subtrees.
        public FormulaSyntaxTreeNode[] Operands { get; }

        /// <summary>
        /// For n operands there are n-1 operators, in left-to-right order. The constructor does not
        /// check the lengths.
        /// </summary>
        protected FormulaSyntaxTreeMultiOperationNode(T[] operators, FormulaSyntaxTreeNode[] operands) {
            Operators = operators;
            Operands = operands;
        }
    }
}
