namespace Renlerio.MPC.Common.BoolExprParser.Decorations
{
    /// <summary>
    /// Provide a decoration for visitors to indicate what the parentheses counts were before, after or around 
    /// the tree, which determines if the code is valid, and especially for providing dangling parenthesis 
    /// error handling.
    /// </summary>
    public interface IParenCountDecoration
    {
        /// <summary>
        /// Open-minus-close parenthesis count seen before this node; a node is balanced when before
        /// and after are equal.
        /// </summary>
        int ParenCountBefore { get; }

        /// <summary>
        /// A non-zero count after the last node means a dangling parenthesis remains.
        /// </summary>
        int ParenCountAfter { get; }
    }
}
