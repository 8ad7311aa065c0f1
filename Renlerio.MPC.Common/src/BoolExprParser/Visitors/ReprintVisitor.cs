using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.BoolExprParser.Visitors
{
    /// <summary>
    /// Reprints the condition represented by an AST. This visitor can be used
    /// to clean up and normalize a condition, for example, stripping null spaces present
    /// in the source.
    /// </summary>
    public class ReprintVisitor : ISyntaxTreeVisitor
   {        
        /// <summary>
        /// Initializes an instance of the reprint visitor.
        /// </summary>
        /// <param name="explicitParentheses">Indicates whether parentheses should be explicit, or removed if unnecessary.</param>
        public ReprintVisitor(bool explicitParentheses = false)
        {
            ExplicitParentheses = explicitParentheses;
        }


        /// <summary>
        /// Indicates whether this visitor will print explicit parentheses. Setting this
        /// off will print only unambiguous parentheses.
        /// </summary>
        public bool ExplicitParentheses
        {
            get;
            private set;
        }


        /// <summary>
        /// Concatinates a token list into a single string.
        /// </summary>
        /// <param name="outputTokenList">The tokens to concatinate</param>
        public static string CombineTokenList(IEnumerable<string> outputTokenList)
        {
            // Tokens are joined with single spaces, so "(a)" reprints as "( a )".
            return DelimitedString.Build(outputTokenList, " ");
        }


        /// <summary>
        /// Reprints the AST specified.
        /// </summary>
        /// <param name="tree">Specifies the AST to reprint.</param>
        /// <param name="explicitParentheses">Indicates whether parentheses should be explicit, or removed if unnecessary.</param>
        public static string Reprint(ParseTree tree, bool explicitParentheses = false)
        {
            var visitor = new ReprintVisitor(explicitParentheses);
            var outputTokens = (IEnumerable<string>)tree.Root.Accept(visitor);
            var output = ReprintVisitor.CombineTokenList(outputTokens);
            return output;
        }


        /// <summary>
        /// Reprints the AST specified.
        /// </summary>
        /// <param name="tree">Specifies the AST to reprint.</param>
        /// <param name="explicitParentheses">Indicates whether parentheses should be explicit, or removed if unnecessary.</param>
        public static string Reprint(AbstractSyntaxTree tree, bool explicitParentheses = false)
        {
            var visitor = new ReprintVisitor(explicitParentheses);
            var outputTokens = (IEnumerable<string>)tree.Root.Accept(visitor);
            var output = ReprintVisitor.CombineTokenList(outputTokens);
            return output;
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
                case ParentheticalExpression paren: return visit_Paren(paren);
                case BooleanOperation_And opAnd: return visit_Op_And(opAnd);
                case BooleanOperation_Or opOr: return visit_Op_Or(opOr);
                case BooleanOperation_Not opNot: return visit_Op_Not(opNot);
                case BooleanTerminalValue termVal: return visit_Term_Value(termVal);
                // Unknown node kinds yield null, and Concat throws when that null reaches an
                // enclosing operator.
                default: return null;
            }
        }

        private IEnumerable<string> visit_Paren(ParentheticalExpression node)
        {
            var expr = (IEnumerable<string>)node.InnerExpression.Accept(this);
            // Parentheses already in the source are always kept, whatever ExplicitParentheses is
            // set to.
            return "(".ToEnumerable().Concat(expr).Concat(")".ToEnumerable());
        }

        private IEnumerable<string> visit_Op_And(BooleanOperation_And node)
        {
            return visitBinOp(node, "AND");
        }


        private IEnumerable<string> visit_Op_Or(BooleanOperation_Or node)
        {
            return visitBinOp(node, "OR");
        }

        private IEnumerable<string> visit_Op_Not(BooleanOperation_Not node)
        {
            return visitUnOp(node, "NOT");
        }

        private IEnumerable<string> visit_Term_Value(BooleanTerminalValue node)
        {
            var output = node.Source.SingleToken.Text.ToEnumerable();

            // Terminals are 1-tuples and will always be leaves. They have no subexpression
            // and will never be expressed in syntactically ambiguous ways. For example, "a", or "model = 'M1231.1234'"
            // are clearly leaves and require no parentheses for disaggregation in string output.
            exParen(ref output, isLeaf: true, isParenthesized: false);

            return output;
        }


        private IEnumerable<string> visitBinOp(BooleanOperation node, string opStr)
        {
            // Leaf and parenthesis state are read before visiting, from the original operand
            // nodes.
            bool oprIsLeaf_0 = node.Operands[0].IsLeaf;
            bool oprIsLeaf_1 = node.Operands[1].IsLeaf;

            bool oprIsParenthesized_0 = node.Operands[0] is ParentheticalExpression;
            bool oprIsParenthesized_1 = node.Operands[1] is ParentheticalExpression;

            var opr0 = (IEnumerable<string>)node.Operands[0].Accept(this);
            var opr1 = (IEnumerable<string>)node.Operands[1].Accept(this);

            // Insert parentheses on operands if expressed explicitly, and
            // not considered a leaf or parenthesized.
            exParen(ref opr0, oprIsLeaf_0, oprIsParenthesized_0);
            if (!ExplicitParentheses && opStr == "AND" && node.Operands[0] is BooleanOperation_Or)
                opr0 = "(".ToEnumerable().Concat(opr0).Concat(")".ToEnumerable());
            // With explicit parentheses, "a AND b OR c" built as OR(AND(a,b),c) prints "( a AND b
            // ) OR c"; without them it prints "a AND b OR c".
            exParen(ref opr1, oprIsLeaf_1, oprIsParenthesized_1);
            if (!ExplicitParentheses && opStr == "AND" && node.Operands[1] is BooleanOperation_Or)
                opr1 = "(".ToEnumerable().Concat(opr1).Concat(")".ToEnumerable());

            
            return opr0.Concat(opStr.ToEnumerable()).Concat(opr1);
        }

        private IEnumerable<string> visitUnOp(BooleanOperation node, string opStr)
        {
            bool oprIsLeaf = node.Operands[0].IsLeaf;
            bool oprIsParenthesized = node.Operands[0] is ParentheticalExpression;

            var opr0 = (IEnumerable<string>)node.Operands[0].Accept(this);

            // Insert parentheses on operands if expressed explicitly, and
            // not considered a leaf or parenthesized.
            exParen(ref opr0, oprIsLeaf, oprIsParenthesized);

            return opStr.ToEnumerable().Concat(opr0);
        }


        private void exParen(ref IEnumerable<string> expr, bool isLeaf, bool isParenthesized)
        {
            // Wrapping happens only when the option is on and the operand is a compound expression
            // that is not already parenthesized.
            if (!isLeaf && !isParenthesized && ExplicitParentheses)
                expr = "(".ToEnumerable().Concat(expr).Concat(")".ToEnumerable());
        }
    }
}
