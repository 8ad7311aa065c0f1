/*
 * Flattens a boolean syntax tree into a sequence of its nodes in reading order, so a caller can
 * walk the expression left to right. Visit dispatches on node kind to a helper. Each helper
 * recursively accepts the visitor on the node's children and splices their sequences around the
 * node's own entry with Concat. EnumNodes starts this walk at a tree root.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.BoolExprParser.Visitors
{
    /// <summary>
    /// Visits and enumerates a set of depth-first ordered <see cref="SyntaxTreeNode"/> nodes.
    /// </summary>
    public class EnumerableVisitor : ISyntaxTreeVisitor
    {
        /// <summary>
        /// Returns an ienumerable collection of syntax nodes visited in tree, enumerated depth-first.
        /// </summary>
        /// <param name="tree">The tree to enumerate.</param>
        public static IEnumerable<SyntaxTreeNode> EnumNodes(ParseTree tree)
        {
            var visitor = new EnumerableVisitor();
            return (IEnumerable<SyntaxTreeNode>)tree.Root.Accept(visitor);
        }


        /// <summary>
        /// Returns an ienumerable collection of syntax nodes visited in tree, enumerated depth-first.
        /// </summary>
        /// <param name="tree">The tree to enumerate.</param>
        public static IEnumerable<SyntaxTreeNode> EnumNodes(AbstractSyntaxTree tree)
        {
            var visitor = new EnumerableVisitor();
            return (IEnumerable<SyntaxTreeNode>)tree.Root.Accept(visitor);
        }


        /// <summary>
        /// Visits an AST node.
        /// </summary>
        /// <param name="node">The node to visit.</param>
        public object Visit(SyntaxTreeNode node)
        {
            SyntaxTreeNode castNode = node;


            // Node kinds not matched here return null rather than a sequence.
            switch (castNode)
            {
                case ParentheticalExpression expr: return visit_Paren(expr);
                case BooleanOperation_And opAnd: return visit_Op_And(opAnd);
                case BooleanOperation_Or opOr: return visit_Op_Or(opOr);
                case BooleanOperation_Not opNot: return visit_Op_Not(opNot);
                case BooleanTerminalValue termVal: return visit_Term_Value(termVal);
                default: return null;
            }
        }

        private IEnumerable<SyntaxTreeNode> visit_Paren(ParentheticalExpression node)
        {
            // A parenthetical node is emitted both before and after its inner expression, standing
            // for the opening and the closing parenthesis, so "(a OR b)" yields Paren, a, OR, b,
            // Paren.
            var head = node.ToEnumerable<SyntaxTreeNode>();
            var expr = (IEnumerable<SyntaxTreeNode>)node.InnerExpression.Accept(this);
            var tail = node.ToEnumerable<SyntaxTreeNode>();
            return head.Concat(expr).Concat(tail);
        }

        private IEnumerable<SyntaxTreeNode> visit_Op_And(BooleanOperation_And node)
        {
            return visitBinOp(node);
        }


        private IEnumerable<SyntaxTreeNode> visit_Op_Or(BooleanOperation_Or node)
        {
            return visitBinOp(node);
        }

        private IEnumerable<SyntaxTreeNode> visit_Op_Not(BooleanOperation_Not node)
        {
            return visitUnOp(node);
        }

        private IEnumerable<SyntaxTreeNode> visit_Term_Value(BooleanTerminalValue node)
        {
            // The cast fixes the element type of the returned sequence as SyntaxTreeNode rather
            // than BooleanTerminalValue.
            return ((SyntaxTreeNode)node).ToEnumerable();
        }

        private IEnumerable<SyntaxTreeNode> visitBinOp(BooleanOperation node)
        {
            var opr0 = (IEnumerable<SyntaxTreeNode>)node.Operands[0].Accept(this);
            var opr1 = (IEnumerable<SyntaxTreeNode>)node.Operands[1].Accept(this);

            // Binary operators are placed between their operands, matching the source text. For
            // example, "a AND (b OR c)" yields a, AND, Paren, b, OR, c, Paren.
            return opr0.Concat(node.ToEnumerable<SyntaxTreeNode>()).Concat(opr1);
        }

        private IEnumerable<SyntaxTreeNode> visitUnOp(BooleanOperation node)
        {
            var opr0 = (IEnumerable<SyntaxTreeNode>)node.Operands[0].Accept(this);
            // NOT comes before its operand, as it does in the text, so "NOT a" yields NOT, a.
            return node.ToEnumerable<SyntaxTreeNode>().Concat(opr0);
        }


    }
}
