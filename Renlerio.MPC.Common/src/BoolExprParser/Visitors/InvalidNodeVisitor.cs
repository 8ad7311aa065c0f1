namespace Renlerio.MPC.Common.BoolExprParser.Visitors
{
    /// <summary>
    /// Visits an expression tree to inspect for invalid operations, setting the <see cref="SyntaxTreeNode.IsInvalid"/>
    /// property accordingly.
    /// </summary>
    /// <remarks>
    /// This visitor can be used as a pre-process to visiting trees to validate subsequent visitors that evaluate
    /// a parse-tree.
    /// </remarks>
    public class InvalidNodeVisitor : ISyntaxTreeVisitor
    {
        /// <summary>
        /// Evaluates the tree and returns the input tree, with <see cref="SyntaxTreeNode.IsInvalid"/>
        /// properties set in appropriate nodes.
        /// </summary>
        /// <param name="tree">The input tree to evaluate.</param>
        public static ParseTree EvaluateInvalid(ParseTree tree)
        {
            var visitor = new InvalidNodeVisitor();
            // The visitor returns the same root it was given, flagged in place, so the new tree
            // wraps the same nodes.
            return new ParseTree((SyntaxTreeNode)tree.Accept(visitor));
        }


        /// <summary>
        /// Evaluates the tree and returns the input tree with <see cref="SyntaxTreeNode.IsInvalid"/>
        /// properties set in appropriate nodes.
        /// </summary>
        /// <param name="root">The sub-tree to evaluate, which may contain invalid nodes.</param>
        public static SyntaxTreeNode EvaluateInvalid(SyntaxTreeNode root)
        {
            var visitor = new InvalidNodeVisitor();
            return (SyntaxTreeNode)root.Accept(visitor);
        }


        /// <summary>
        /// Visits a node in the tree, evaluating whether the node, if considered a sub-tree, is invalid.
        /// </summary>
        /// <param name="node">The node to evaluate.</param>
        public object Visit(SyntaxTreeNode node)
        {
            SyntaxTreeNode castNode = node;


            switch (castNode)
            {
                case ParentheticalExpression paren: return visit_Paren(paren);
                case BooleanOperation_Not opNot: return visitUnOp(opNot);
                // The NOT case must come before this general case, because a NOT node is also a
                // BooleanOperation and would otherwise be treated as binary.
                case BooleanOperation opBin: return visiBinOp(opBin);
                case BooleanTerminalValue termNode: return visitTermNode(termNode);
                // Unknown node kinds return null, which makes the casts in EvaluateInvalid yield
                // null.
                default: return null;
            }
        }

        private object visitTermNode(BooleanTerminalValue node)
        {
            node.IsInvalid = node.Source.SingleToken.IsInvalid;
            return node;
        }


        private SyntaxTreeNode visit_Paren(ParentheticalExpression node)
        {
            var expr = (SyntaxTreeNode)node.InnerExpression.Accept(this);
            // A parenthetical is invalid only when every leaf inside it is invalid, unlike
            // operators, which are invalid when any operand is.
            node.IsInvalid = allChildrenInvalid(expr);
            return node;
        }

        private bool allChildrenInvalid(SyntaxTreeNode node)
        {
            // A leaf holds the flag its terminal visit already set.
            if (node.IsLeaf)
                return node.IsInvalid;

            // Revisit the parenthetical node.
            foreach(var child in node.Children)
            {
                // A nested parenthetical is revisited to refresh its own flag, and that flag
                // counts toward the enclosing result.
                if (child is ParentheticalExpression parenNode)
                {
                    if (!visit_Paren(parenNode).IsInvalid)
                        return false;
                }
                else if (!allChildrenInvalid(child))
                    return false;
            }
            return true;
        }


        private SyntaxTreeNode visitUnOp(BooleanOperation node)
        {
            node.Operands[0].Accept(this);
            // NOT takes on the invalidity of its single operand.
            node.IsInvalid = node.Operands[0].IsInvalid;
            return node;
        }

        private SyntaxTreeNode visiBinOp(BooleanOperation node)
        {
            node.Operands[0].Accept(this);
            node.Operands[1].Accept(this);
            // One invalid operand is enough to make a binary operation invalid.
            node.IsInvalid = node.Operands[0].IsInvalid || node.Operands[1].IsInvalid;
            return node;
        }
    }
}
