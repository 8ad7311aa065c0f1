/*
 * Defines the expression nodes the parser builds. Each nested sealed class only holds its parts as
 * read-only properties set once in its constructor, so code that walks the tree tells the kinds
 * apart by type tests, as the parser itself does with Variable and Get. Operators and names are
 * kept as tokens, which carry their lexeme and line.
 */
using System.Collections.Generic;

namespace Renlerio.Imaging.Script.Parsing
{
    /// <summary>
    /// The expression kinds of the syntax tree. Nodes are compared by reference: the resolver keys
    /// its scope distances by node.
    /// </summary>
    public abstract class Expression
    {
        /// <summary>
        /// Built only when the left side of '=' parsed as a bare Variable. A property target
        /// becomes Set instead.
        /// </summary>
        public sealed class Assign : Expression
        {
            public Assign(Token name, Expression value) { Name = name; Value = value; }
            public Token Name { get; }
            public Expression Value { get; }
        }

        /// <summary>
        /// Covers arithmetic, comparison and equality operators. Chains nest to the left, so a - b
        /// - c has Left = (a - b) and Right = c.
        /// </summary>
        public sealed class Binary : Expression
        {
            public Binary(Expression left, Token op, Expression right) { Left = left; Operator = op; Right = right; }
            public Expression Left { get; }
            public Token Operator { get; }
            public Expression Right { get; }
        }

        public sealed class Call : Expression
        {
            /// <summary>
            /// Arguments is empty, never null, for a call with no arguments.
            /// </summary>
            public Call(Expression callee, Token paren, List<Expression> arguments) { Callee = callee; Paren = paren; Arguments = arguments; }
            public Expression Callee { get; }
            /// <summary>The closing parenthesis, for error lines.</summary>
            public Token Paren { get; }
            public List<Expression> Arguments { get; }
        }

        /// <summary>
        /// Chains nest outward: a.b.c is Get(Get(a, b), c).
        /// </summary>
        public sealed class Get : Expression
        {
            public Get(Expression target, Token name) { Target = target; Name = name; }
            public Expression Target { get; }
            public Token Name { get; }
        }

        /// <summary>
        /// Only records that parentheses were written. The tree inside already has the grouped
        /// shape.
        /// </summary>
        public sealed class Grouping : Expression
        {
            public Grouping(Expression inner) { Inner = inner; }
            public Expression Inner { get; }
        }

        public sealed class Literal : Expression
        {
            /// <summary>
            /// Value is a double or string from the scanner, a bool, or null for nil.
            /// </summary>
            public Literal(object value) { Value = value; }
            public object Value { get; }
        }

        /// <summary>
        /// The parser builds this only for the Or and And tokens, so those operators are never
        /// Binary.
        /// </summary>
        public sealed class Logical : Expression
        {
            public Logical(Expression left, Token op, Expression right) { Left = left; Operator = op; Right = right; }
            public Expression Left { get; }
            public Token Operator { get; }
            public Expression Right { get; }
        }

        /// <summary>
        /// Produced by rewriting a Get on the left of '=': Target and Name are taken unchanged from
        /// that Get.
        /// </summary>
        public sealed class Set : Expression
        {
            public Set(Expression target, Token name, Expression value) { Target = target; Name = name; Value = value; }
            public Expression Target { get; }
            public Token Name { get; }
            public Expression Value { get; }
        }

        public sealed class This : Expression
        {
            public This(Token keyword) { Keyword = keyword; }
            public Token Keyword { get; }
        }

        public sealed class Unary : Expression
        {
            /// <summary>
            /// Nesting handles repeated operators: !!x is Unary(!, Unary(!, x)).
            /// </summary>
            public Unary(Token op, Expression right) { Operator = op; Right = right; }
            public Token Operator { get; }
            public Expression Right { get; }
        }

        public sealed class Variable : Expression
        {
            public Variable(Token name) { Name = name; }
            public Token Name { get; }
        }
    }
}
