/*
 * Defines the statement nodes. Each nested sealed class is an immutable record of parts that the
 * parser fills in. Expressions are typed as Parsing.Expression because the nested
 * Statement.Expression class hides that name inside Statement.
 */
using System.Collections.Generic;

namespace Renlerio.Imaging.Script.Parsing
{
    /// <summary>
    /// The statement kinds of the syntax tree.
    /// </summary>
    public abstract class Statement
    {
        /// <summary>
        /// Holds statements in source order. The parser also builds Blocks when it rewrites a for
        /// loop.
        /// </summary>
        public sealed class Block : Statement
        {
            public Block(List<Statement> statements) { Statements = statements; }
            public List<Statement> Statements { get; }
        }

        /// <summary>
        /// A class with methods and fields ("var" declarations in the class body, given to each
        /// new instance).
        /// </summary>
        public sealed class Class : Statement
        {
            public Class(Token name, List<Function> methods, List<Var> fields) { Name = name; Methods = methods; Fields = fields; }
            public Token Name { get; }
            public List<Function> Methods { get; }
            public List<Var> Fields { get; }
        }

        /// <summary>
        /// An expression followed by ';' and used as a statement. The parser also uses it to hold a
        /// for loop's increment.
        /// </summary>
        public sealed class Expression : Statement
        {
            public Expression(Parsing.Expression expr) { Expr = expr; }
            public Parsing.Expression Expr { get; }
        }

        /// <summary>
        /// A function or method; Body is null for a native function's declaration.
        /// </summary>
        public sealed class Function : Statement
        {
            /// <summary>
            /// Params lists parameter tokens in declaration order and is empty when there are none.
            /// </summary>
            public Function(Token name, List<Token> parameters, List<Statement> body) { Name = name; Params = parameters; Body = body; }
            public Token Name { get; }
            public List<Token> Params { get; }
            public List<Statement> Body { get; }
        }

        public sealed class If : Statement
        {
            /// <summary>
            /// ElseBranch is null when there is no 'else'.
            /// </summary>
            public If(Parsing.Expression condition, Statement thenBranch, Statement elseBranch) { Condition = condition; ThenBranch = thenBranch; ElseBranch = elseBranch; }
            public Parsing.Expression Condition { get; }
            public Statement ThenBranch { get; }
            public Statement ElseBranch { get; }
        }

        public sealed class Print : Statement
        {
            public Print(Parsing.Expression expr) { Expr = expr; }
            public Parsing.Expression Expr { get; }
        }

        public sealed class Return : Statement
        {
            /// <summary>
            /// Value is null for a bare "return;".
            /// </summary>
            public Return(Token keyword, Parsing.Expression value) { Keyword = keyword; Value = value; }
            public Token Keyword { get; }
            public Parsing.Expression Value { get; }
        }

        public sealed class Var : Statement
        {
            /// <summary>
            /// Initializer is null when the declaration has no '='.
            /// </summary>
            public Var(Token name, Parsing.Expression initializer) { Name = name; Initializer = initializer; }
            public Token Name { get; }
            public Parsing.Expression Initializer { get; }
        }

        public sealed class While : Statement
        {
            /// <summary>
            /// The parser never leaves Condition null, because a for loop without a condition gets
            /// a true literal.
            /// </summary>
            public While(Parsing.Expression condition, Statement body) { Condition = condition; Body = body; }
            public Parsing.Expression Condition { get; }
            public Statement Body { get; }
        }
    }
}
