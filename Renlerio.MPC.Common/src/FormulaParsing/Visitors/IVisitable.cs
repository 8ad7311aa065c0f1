namespace Renlerio.MPC.Common.FormulaParsing.Visitors
{
    /// <summary>
    /// Implements the Visitor pattern for a visitable element for a tree node.
    /// </summary>
    /// <typeparam name="V"></typeparam>
    public interface IVisitable<V>
    {
        /// <summary>
        /// Hands the node to the visitor through double dispatch.
        /// </summary>
        VisitorResultBase Accept(V visitor);
    }
}
