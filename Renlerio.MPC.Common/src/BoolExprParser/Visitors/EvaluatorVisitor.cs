using System;
using System.Collections.Generic;

namespace Renlerio.MPC.Common.BoolExprParser.Visitors
{
    /// <summary>
    /// Visits and evaluates the boolean value of a tree of <see cref="SyntaxTreeNode"/> nodes.
    /// </summary>
    public sealed class EvaluatorVisitor : ISyntaxTreeVisitor
    {
        /// <summary>
        /// Evaluates and sets <see cref="SyntaxTreeNode.Value"/> with the evaluated value of each node.
        /// </summary>
        /// <param name="tree">The tree input to evaluate.</param>
        public static bool Evaluate(ParseTree tree)
        {
            // Both the tree and its root are checked so the node overload never receives null.
            if ((tree == null) || (tree.Root == null))
                throw new ArgumentNullException("tree", "tree or tree.Root is null.");
            return Evaluate(tree.Root);
        }


        /// <summary>
        /// Evaluates and sets <see cref="SyntaxTreeNode.Value"/> with the evaluated value of each node.
        /// </summary>
        /// <param name="tree">The tree input to evaluate.</param>
        public static bool Evaluate(AbstractSyntaxTree tree)
        {
            if ((tree == null) || (tree.Root == null))
                throw new ArgumentNullException("tree", "tree or tree.Root is null.");
            return Evaluate(tree.Root);
        }


        /// <summary>
        /// Evaluates and sets <see cref="SyntaxTreeNode.Value"/> with the evaluated value of each node.
        /// </summary>
        /// <param name="node">Specifies a node to evaluate.</param>
        public static bool Evaluate(SyntaxTreeNode node)
        {
            if (node is null)
                throw new ArgumentNullException("node", "node is null.");

            var visitor = new EvaluatorVisitor();

            // The cast assumes every node kind returns a bool, which holds because Visit falls
            // back to false for unknown kinds.
            var value = (bool)node.Accept(visitor);

            return value;

        }


        /// <summary>
        /// Visits an AST node.
        /// </summary>
        /// <param name="node">The node to visit.</param>
        /// <remarks>Values are assigned to specifically visited nodes.</remarks>
        public object Visit(SyntaxTreeNode node)
        {
            bool value;

            // Case order matters: a node matching several patterns takes the first case that fits.
            SyntaxTreeNode castNode = node;
            switch (castNode)
            {
                case ParentheticalExpression expression: value = visit_Paren(expression); break;
                case BooleanOperation_And opAnd: value = visit_Op_And(opAnd); break;
                case BooleanOperation_Or opOr: value = visit_Op_Or(opOr); break;
                case BooleanOperation_Not opNot: value = visit_Op_Not(opNot); break;
                case BooleanTerminalValue termVal: value = visit_Term_Value(termVal); break;
                // Unrecognized node kinds evaluate to false rather than throwing.
                default: value = false; break;
            }

            // This won't be accurate for every visited node, but it is when the
            // node is a complete sub-tree.
            node.Value = value;

            return value;
        }

        private bool visit_Paren(ParentheticalExpression node)
        {
            return (bool)node.InnerExpression.Accept(this);
        }

        private bool visit_Op_And(BooleanOperation_And node)
        {
            // Both operands are always visited, so every node in both sub-trees gets its Value set
            // even when the first operand already decides the result.
            bool operand1 = (bool)node.Operands[0].Accept(this);
            bool operand2 = (bool)node.Operands[1].Accept(this);
            return (operand1 && operand2);
        }


        private bool visit_Op_Or(BooleanOperation_Or node)
        {
            bool operand1 = (bool)node.Operands[0].Accept(this);
            bool operand2 = (bool)node.Operands[1].Accept(this);
            return (operand1 || operand2);
        }

        private bool visit_Op_Not(BooleanOperation_Not node)
        {
            bool operand = (bool)node.Operands[0].Accept(this);
            return !operand;
        }

        private bool visit_Term_Value(BooleanTerminalValue node)
        {
            // An invalid terminal counts as false, and so does a token whose value is null.
            return (node.IsInvalid ? (bool?)false : node.Source.SingleToken.Value).GetValueOrDefault();
        }
    }
}
