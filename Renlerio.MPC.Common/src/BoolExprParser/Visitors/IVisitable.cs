namespace Renlerio.MPC.Common.BoolExprParser.Visitors
{
    /// <summary>
    /// Implements the Visitor pattern for a visitable element for a tree node.
    /// </summary>
    /// <typeparam name="V"></typeparam>
    public interface IVisitable<V>
    {
        /// <summary>
        /// The node hands itself to the visitor and passes back whatever the visitor returns.
        /// </summary>
        object Accept(V visitor);
    }
}
