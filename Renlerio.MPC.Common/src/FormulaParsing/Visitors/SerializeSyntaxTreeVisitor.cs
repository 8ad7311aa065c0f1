/*
 * Turns a formula syntax tree into an ordered list of string fragments by visiting each node and
 * recursing into its children through Accept. Each node is written as its runtime type name plus
 * "<", then its contents, then ">", so nesting in the output mirrors nesting in the tree. Child
 * results are read back by casting to VisitorResult<List<string>>, which holds only while each
 * child's Accept dispatches back to this visitor. Operators, names and values are quoted, siblings
 * are split by single-space fragments, and the fragments are never joined here.
 */
using Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.FormulaParsing.Visitors
{
    public sealed class SerializeSyntaxTreeVisitor : IFormulaSyntaxTreeVisitor
    {
        public const string SiblingSeparator = " ";
        /// <summary>
        /// The root's fragments are copied into a new list, so the output is FormulaSyntaxTree&lt;
        /// ... &gt; wrapped around the root node's own wrapper.
        /// </summary>
        public VisitorResultBase Visit(FormulaSyntaxTree tree) => buildStringsForNode(tree, () => new List<string>((tree.Root.Accept(this) as VisitorResult<List<string>>).Value));
        public VisitorResultBase Visit(RelationalExpression node) => buildStringsForNode(node, () =>
        {
            List<string> result = new List<string>();
            result.AddRange((node.Left.Accept(this) as VisitorResult<List<string>>).Value);
            result.Add(SiblingSeparator);
            result.Add(textify(node.RelOp.ToString()));
            result.Add(SiblingSeparator);
            result.AddRange((node.Right.Accept(this) as VisitorResult<List<string>>).Value);
            return result;
        });
        public VisitorResultBase Visit(ConcatenationExpression node) => buildStringsForNode(node, () =>
        {
            List<string> result = new List<string>();
            bool first = true;
            // The flag puts a separator between operands but not before the first, so three
            // operands give operand, separator, operand, separator, operand.
            foreach (FormulaSyntaxTreeNode operand in node.Operands)
            {
                if (first)
                    first = false;
                else
                    result.Add(SiblingSeparator);
                result.AddRange((operand.Accept(this) as VisitorResult<List<string>>).Value);
            }
            return result;
        });
        public VisitorResultBase Visit(AdditiveExpression node) => buildStringsForNode(node, () => buildStringsForMultiOpNode<AdditiveOperator>(node));
        public VisitorResultBase Visit(MultiplicativeExpression node) => buildStringsForNode(node, () => buildStringsForMultiOpNode<MultiplicativeOperator>(node));
        public VisitorResultBase Visit(ExponentExpression node) => buildStringsForNode(node, () => buildStringsForMultiOpNode<ExponentOperator>(node));
        public VisitorResultBase Visit(UnaryExpression node) => buildStringsForNode(node, () =>
        {
            List<string> result = new List<string>();
            result.Add(textify(node.UnaryOp.ToString()));
            result.Add(SiblingSeparator);
            result.AddRange((node.Operand.Accept(this) as VisitorResult<List<string>>).Value);
            return result;
        });
        public VisitorResultBase Visit(FunctionCall node) => buildStringsForNode(node, () =>
        {
            List<string> result = new List<string>();
            // One fragment carries the quoted name and the opening brace. An EmptyArgument still
            // shows up as an EmptyArgument< > wrapper with nothing between.
            result.Add("FunctionName=" + textify(node.FunctionName) + " Args={");
            bool first = true;
            foreach (FormulaSyntaxTreeNode argNode in node.Args)
            {
                if (first)
                    first = false;
                else
                    result.Add(SiblingSeparator);
                result.AddRange((argNode.Accept(this) as VisitorResult<List<string>>).Value);
            }
            result.Add("}");
            return result;
        });
        public VisitorResultBase Visit(EmptyArgument node) => buildStringsForNode(node, () => new List<string>());
        public VisitorResultBase Visit(BooleanLiteral node) => buildStringsForNode(node, () => buildStringsForLeafNode(node));
        public VisitorResultBase Visit(IntegerLiteral node) => buildStringsForNode(node, () => buildStringsForLeafNode(node));
        public VisitorResultBase Visit(FloatingLiteral node) => buildStringsForNode(node, () => buildStringsForLeafNode(node));
        public VisitorResultBase Visit(StringLiteral node) => buildStringsForNode(node, () => buildStringsForLeafNode(node));
        public VisitorResultBase Visit(PropertyReference node) => buildStringsForNode(node, () =>
        {
            List<string> result = new List<string>();

            // The category prefix is written only when CatId is set, and it carries its own
            // trailing space, so no SiblingSeparator is added.
            if (node.CatId != null)
                result.Add("CatId=" + textify(node.CatId) + " ");

            result.Add("PropId=" + textify(node.PropId));

            return result;
        });

        private VisitorResult<List<string>> buildStringsForNode(object node, System.Func<List<string>> getNodeContentsFunc)
        {
            // For an IntegerLiteral whose Value is 1, this yields the three fragments
            // IntegerLiteral<, '1' and >.
            List<string> result = new List<string> { node.GetType().Name + "<" };
            result.AddRange(getNodeContentsFunc());
            result.Add(">");
            return new VisitorResult<List<string>>(result);
        }

        private List<string> buildStringsForLeafNode(FormulaSyntaxTreeLeafNode node) => new List<string> { textify(node.Value) };

        private List<string> buildStringsForMultiOpNode<T>(FormulaSyntaxTreeMultiOperationNode<T> node)
        {
            List<string> result = new List<string>();
            // Operator i is written after operand i, so Operators needs at least Operands.Length -
            // 1 entries. With operands a, b, c and operators x, y, the output is a, separator,
            // 'x', separator, b, separator, 'y', separator, c.
            for (int i = 0; i < node.Operands.Length - 1; i++)
            {
                result.AddRange((node.Operands[i].Accept(this) as VisitorResult<List<string>>).Value);
                result.Add(SiblingSeparator);
                result.Add(textify(node.Operators[i].ToString()));
                result.Add(SiblingSeparator);
            }
            // With no operands the loop is skipped and Last() throws InvalidOperationException.
            result.AddRange((node.Operands.Last().Accept(this) as VisitorResult<List<string>>).Value);
            return result;
        }

        /// <summary>
        /// A null s becomes '' because string concatenation treats null as empty.
        /// </summary>
        private static string textify(string s) => "'" + s + "'";
    }
}
