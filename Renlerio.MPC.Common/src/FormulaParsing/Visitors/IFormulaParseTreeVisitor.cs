using Renlerio.MPC.Common.FormulaParsing.ParseTree;

namespace Renlerio.MPC.Common.FormulaParsing.Visitors
{
    /// <summary>
    /// Defines a visitor for formula parse tree nodes.
    /// </summary>
    public interface IFormulaParseTreeVisitor
    {
        /// <summary>
        /// Visitor over the concrete parse tree, which comes before the abstract syntax tree.
        /// </summary>
        VisitorResultBase Visit(FormulaParseTreeNode node);
    }
}
