namespace Renlerio.MPC.Common.BoolExprParser.Visitors
{
    /// <summary>
    /// Visits a tree of <see cref="SyntaxTreeNode"/> nodes to find a terminal node by its text.
    /// </summary>
    public sealed class NodeSearchVisitor : ISyntaxTreeVisitor
    {
        private readonly string _nodeText;

        /// <summary>
        /// Gets the search result, if any.
        /// </summary>
        public SyntaxTreeNode FoundNode
        {
            get; private set;
        }


        /// <summary>
        /// Creates a new instance of this visitor, with a specified node text to find.
        /// </summary>
        /// <param name="nodeText">The text of the node to find.</param>
        public NodeSearchVisitor(string nodeText)
        {
            _nodeText = nodeText;
            // Only the first match is kept; later visits leave FoundNode alone once it is set.
            FoundNode = null;
        }


        /// <summary>
        /// Gets the first node with matching node text.
        /// </summary>
        /// <param name="tree">The tree to search.</param>
        /// <param name="nodeTextToFind">The node text to find.</param>
        public static SyntaxTreeNode Find(ParseTree tree, string nodeTextToFind)
        {
            var visitor = new NodeSearchVisitor(nodeTextToFind);
            // Visiting goes left to right, so "first" means the leftmost matching terminal.
            tree.Accept(visitor);
            return visitor.FoundNode;
        }


        /// <summary>
        /// Gets the first node with matching node text.
        /// </summary>
        /// <param name="tree">The tree to search.</param>
        /// <param name="nodeTextToFind">The node text to find.</param>
        public static SyntaxTreeNode Find(AbstractSyntaxTree tree, string nodeTextToFind)
        {
            var visitor = new NodeSearchVisitor(nodeTextToFind);
            tree.Accept(visitor);
            return visitor.FoundNode;
        }


        /// <summary>
        /// Visits an AST node.
        /// </summary>
        /// <param name="node">The node to visit.</param>
        public object Visit(SyntaxTreeNode node)
        {
            SyntaxTreeNode castNode = node;

            switch (castNode)
            {
                case ParentheticalExpression expr: visit_Paren(expr); break;
                case BooleanOperation_And opAnd: visit_Op_And(opAnd); break;
                case BooleanOperation_Or opOr: visit_Op_Or(opOr); break;
                case BooleanOperation_Not opNot: visit_Op_Not(opNot); break;
                // This matches the base BooleanTerminal type, so any terminal kind can be found,
                // not just values.
                case BooleanTerminal terminal: visit_Term(terminal); break;
                default: break;
            }

            return null;
        }

        private void visit_Paren(ParentheticalExpression node)
        {
            node.InnerExpression.Accept(this);
        }

        private void visit_Op_And(BooleanOperation_And node)
        {
            node.Operands[0].Accept(this);
            node.Operands[1].Accept(this);
        }


        private void visit_Op_Or(BooleanOperation_Or node)
        {
            node.Operands[0].Accept(this);
            node.Operands[1].Accept(this);
        }

        private void visit_Op_Not(BooleanOperation_Not node)
        {
            node.Operands[0].Accept(this);
        }

        private void visit_Term(BooleanTerminal node)
        {
            // Matching compares text exactly and is case-sensitive.
            if (FoundNode == null && node.IsLeaf && node.Source.SingleToken.Text == _nodeText)
                FoundNode = node;
        }
    }
}
