using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.CalcEngine.Formulas
{
    public enum FormulaNodeType
    {
        /// <summary>
        /// A number, string or boolean; Token holds its text, ValueType its type.
        /// </summary>
        Literal,
        /// <summary>
        /// A property reference, Token "[Cat.Prop]" or "[.Prop]".
        /// </summary>
        CalcProperty,
        /// <summary>
        /// Token is the operator; one child for a sign, two otherwise.
        /// </summary>
        Operator,
        /// <summary>
        /// A function of the engine (IF, SUM…).
        /// </summary>
        InternalFunctionCall,
        /// <summary>
        /// A function run by the IExternalFunctionExecutor.
        /// </summary>
        ExternalFunctionCall,
        /// <summary>
        /// A literal token "[@…]" left for the host to read.
        /// </summary>
        LiteralToken,
        /// <summary>
        /// A special token "[&amp;…]" left for the host to read.
        /// </summary>
        Special,
        /// <summary>
        /// An omitted argument, as in "F(a, , b)".
        /// </summary>
        EmptyArgument,
    }

    public class FormulaNode
    {
        public FormulaNode(FormulaNodeType nodeType, string token, Type valueType, bool isAggregateFunction, bool isAggregateArgument, (int start, int length) position, params FormulaNode[] children)
        {
            NodeType = nodeType;
            Token = token;
            ValueType = valueType;
            IsAggregateFunction = isAggregateFunction;
            IsAggregateArgument = isAggregateArgument;
            Position = position;
            Children = children != null && children.Length > 0 ? children.ToList() : nodeType == FormulaNodeType.InternalFunctionCall || nodeType == FormulaNodeType.ExternalFunctionCall ? new List<FormulaNode>() : null;
        }

        public FormulaNode(FormulaNodeType nodeType, string token, (int start, int length) position, params FormulaNode[] children)
            : this(nodeType, token, null, false, false, position, children)
        {
        }

        public FormulaNodeType NodeType { get; }

        public string Token { get; set; }

        public Type ValueType { get; }

        public bool IsAggregateFunction { get; set; }

        /// <summary>
        /// The argument takes all values of a property (every selection of its category).
        /// </summary>
        public bool IsAggregateArgument { get; set; }

        /// <summary>
        /// Start and length in the formula text; (0, 0) for generated nodes.
        /// </summary>
        public (int start, int length) Position { get; }

        public List<FormulaNode> Children { get; set; }

        /// <summary>
        /// A copy of this node with another type and value type, sharing the children.
        /// </summary>
        public FormulaNode ChangeType(FormulaNodeType nodeType, Type valueType) =>
            new FormulaNode(nodeType, Token, valueType, IsAggregateFunction, IsAggregateArgument, Position) { Children = Children };

        public IEnumerable<FormulaNode> Descendants()
        {
            yield return this;
            if (Children != null)
                foreach (var node in Children.SelectMany(c => c.Descendants()))
                    yield return node;
        }

        public override string ToString() =>
            Children == null ? Token : Token + "(" + string.Join(", ", Children.Select(c => c?.ToString())) + ")";
    }

    public class FormulaTree
    {
        public FormulaTree(string text, FormulaNode root)
        {
            Text = text;
            Root = root;
        }

        public string Text { get; }

        public FormulaNode Root { get; set; }
    }
}
