namespace Renlerio.MPC.Common.BoolExprParser.Visitors
{
    /// <summary>
    /// Defines a visitor for tree doing a particular job.
    /// </summary>
    public interface ISyntaxTreeVisitor
    {
        /// <summary>
        /// Returns object so each visitor can choose its own result type; callers cast it.
        /// </summary>
        object Visit(SyntaxTreeNode node);
    }
}
