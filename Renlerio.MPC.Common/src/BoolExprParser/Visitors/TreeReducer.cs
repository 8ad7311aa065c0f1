/*
 * Builds a new tree from an existing one with every parenthetical node dropped, so grouping is
 * kept only by tree shape and by counts on the terminals. Visit dispatches on node kind.
 * Operations are rebuilt around their reduced operands with the original source span, and
 * parentheticals collapse to their reduced inner expression. Each terminal is recreated and then
 * gets its ParenCountBefore and ParenCountAfter recomputed from the tokens around its span. Only
 * new nodes are written to, so the input nodes are left unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.BoolExprParser.Visitors
{
    /// <summary>
    /// Produces a copy of an input tree with parenthetical nodes removed and the parenthesis
    /// counts of each terminal recomputed from its source tokens.
    /// </summary>
    internal sealed class TreeReducer : ISyntaxTreeVisitor
    {

        public static SyntaxTreeNode Reduce(SyntaxTreeNode root)
        {
            var visitor = new TreeReducer();
            return (SyntaxTreeNode)root.Accept(visitor);
        }

        /// <summary>
        /// Visits an AST node.
        /// </summary>
        /// <param name="node">The node to visit.</param>
        public object Visit(SyntaxTreeNode node)
        {
            if (node is ParentheticalExpression)          return  visit_Paren((ParentheticalExpression)node);
            if (node is BooleanOperation_And)             return visit_Op_And((BooleanOperation_And)node);
            if (node is BooleanOperation_Or)              return  visit_Op_Or((BooleanOperation_Or)node);
            if (node is BooleanOperation_Not)             return visit_Op_Not((BooleanOperation_Not)node);
            if (node is BooleanTerminalValue)             return visit_Term_Value((BooleanTerminalValue)node);

            return null;
        }
        private SyntaxTreeNode visit_Paren(ParentheticalExpression node)
        {
            // Returning the inner result replaces the parenthetical with its content, so "((a))"
            // reduces to the terminal a alone.
            return (SyntaxTreeNode)node.InnerExpression.Accept(this);
        }

        private SyntaxTreeNode visit_Op_And(BooleanOperation_And node)
        {
            // Operands are reduced before the new node is built, so the copy holds no
            // parenthetical at any depth.
            return new BooleanOperation_And((BooleanExpression)node.Operands[0].Accept(this), 
                                            (BooleanExpression)node.Operands[1].Accept(this), 
                                            node.Source);
        }


        private SyntaxTreeNode visit_Op_Or(BooleanOperation_Or node)
        {
            return new BooleanOperation_Or((BooleanExpression)node.Operands[0].Accept(this), 
                                           (BooleanExpression)node.Operands[1].Accept(this), 
                                           node.Source);
        }

        private SyntaxTreeNode visit_Op_Not(BooleanOperation_Not node)
        {
            return new BooleanOperation_Not((BooleanExpression)node.Operands[0].Accept(this), 
                                            node.Source);
        }

        private SyntaxTreeNode visit_Term_Value(BooleanTerminalValue node)
        {
            BooleanTerminalValue newTerm = new BooleanTerminalValue(node.Source);
            setParenthesesCounts(newTerm);
            return newTerm;
        }


        /// <summary>
        /// Updates the parenthesis count for a singular terminal node.
        /// </summary>
        /// <param name="node">The node to update accordingly.</param>
        private void setParenthesesCounts(BooleanTerminal node)
        {
            // Counts restart at zero so that the scans below alone set them, counting only
            // unbroken runs of parenthesis tokens directly touching the terminal's span.
            node.ParenCountBefore = 0;
            node.ParenCountAfter = 0;
            IList<IParseToken> allTokens = node.Source.SourceTokens;
            int ix = node.Source.StartIndex - 1;
            while (ix >= 0 && allTokens[ix].IsParenthesisOpen)
            {
                ix--;
                node.ParenCountBefore++;
            }
            // EndIndex serves as the first token after the span. For tokens "( ( a ) OR b )" with
            // a at index 2 (StartIndex 2, EndIndex 3), the backward scan sees indexes 1 and 0 and
            // gives ParenCountBefore 2. The forward scan counts index 3, stops at OR, and gives
            // ParenCountAfter 1.
            ix = node.Source.EndIndex;
            while (ix < allTokens.Count && allTokens[ix].IsParenthesisClose)
            {
                ix++;
                node.ParenCountAfter++;
            }
        }
    }
}
