/*
 * Turns the token list into statements by recursive descent, with one method per grammar rule, all
 * moving a single cursor, _current, through Match, Consume and Advance. Declarations fall through
 * to statements and statements to expressions. The expression methods run from lowest precedence
 * (assignment) to highest (primary), each calling the next tighter level. A failed Consume or
 * Primary throws ParseError, which unwinds to the nearest Declaration; that method calls
 * Synchronize and returns null, and Parse and Block drop the null. The cursor is never reset, so a
 * second Parse call on the same instance returns an empty list.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.Imaging.Script.Parsing
{
    /// <summary>
    /// Recursive descent parser from tokens to statements. A syntax error is logged, the parser
    /// skips to the next statement boundary and the faulty statement is left out.
    /// </summary>
    public sealed class Parser
    {
        /// <summary>
        /// Carries no data. Error logs the message before the exception is thrown, and Declaration
        /// is the only place that catches this type.
        /// </summary>
        private sealed class ParseError : Exception
        {
        }

        private readonly IList<Token> _tokens;
        /// <summary>
        /// Index of the next unread token. Previous reads the token just before it.
        /// </summary>
        private int _current;

        public Parser(IList<Token> tokens)
        {
            _tokens = tokens;
        }

        /// <summary>
        /// Loops until Eof or the end of the list. Failed declarations come back as null and are
        /// skipped, so the result holds only statements that parsed in full.
        /// </summary>
        public List<Statement> Parse()
        {
            var statements = new List<Statement>();
            while (!IsAtEnd)
            {
                var declaration = Declaration();
                if (declaration != null)
                    statements.Add(declaration);
            }
            return statements;
        }

        #region Statements

        /// <summary>
        /// The only recovery point. Block also calls this method, so an error deep inside a
        /// function body unwinds only to the innermost enclosing declaration, and just that one
        /// statement is lost.
        /// </summary>
        private Statement Declaration()
        {
            try
            {
                if (Match(TokenType.Class)) return ClassDeclaration();
                if (Match(TokenType.Fun)) return Function("function");
                if (Match(TokenType.Var)) return VarDeclaration();
                return ParseStatement();
            }
            catch (ParseError)
            {
                Synchronize();
                return null;
            }
        }

        /// <summary>
        /// The 'class' keyword is already matched. In the body, 'var' items become fields and
        /// anything else is parsed as a method written without 'fun'. The loop also stops at end of
        /// input, so a missing '}' is reported by the Consume below instead of looping forever.
        /// </summary>
        private Statement ClassDeclaration()
        {
            var name = Consume(TokenType.Identifier, "Expect class name.");
            Consume(TokenType.LeftBrace, "Expect '{' before class body.");

            var methods = new List<Statement.Function>();
            var fields = new List<Statement.Var>();
            while (!Check(TokenType.RightBrace) && !IsAtEnd)
            {
                if (Match(TokenType.Var))
                    fields.Add(VarDeclaration());
                else
                    methods.Add(Function("method"));
            }

            Consume(TokenType.RightBrace, "Expect '}' after class body.");
            return new Statement.Class(name, methods, fields);
        }

        /// <summary>
        /// kind only shapes the error messages ('function' or 'method'). An empty parameter list is
        /// accepted, but a trailing comma is not, because Consume then demands an identifier. The
        /// '{' is consumed here because Block starts just after it.
        /// </summary>
        private Statement.Function Function(string kind)
        {
            var name = Consume(TokenType.Identifier, "Expect " + kind + " name.");
            Consume(TokenType.LeftParen, "Expect '(' after " + kind + " name.");
            var parameters = new List<Token>();
            if (!Check(TokenType.RightParen))
            {
                do
                {
                    parameters.Add(Consume(TokenType.Identifier, "Expect parameter name."));
                } while (Match(TokenType.Comma));
            }
            Consume(TokenType.RightParen, "Expect ')' after parameters.");
            Consume(TokenType.LeftBrace, "Expect '{' before " + kind + " body.");
            return new Statement.Function(name, parameters, Block());
        }

        /// <summary>
        /// The 'var' keyword is already matched. Without '=' the initializer stays null.
        /// </summary>
        private Statement.Var VarDeclaration()
        {
            var name = Consume(TokenType.Identifier, "Expect variable name.");
            Expression initializer = null;
            if (Match(TokenType.Equal))
                initializer = ParseExpression();
            Consume(TokenType.Semicolon, "Expect ';' after variable declaration.");
            return new Statement.Var(name, initializer);
        }

        /// <summary>
        /// Branches and loop bodies are parsed here, not in Declaration. So a bare 'var', 'fun' or
        /// 'class' in that position reaches Primary and fails with "Expect expression."
        /// </summary>
        private Statement ParseStatement()
        {
            if (Match(TokenType.For)) return ForStatement();
            if (Match(TokenType.If)) return IfStatement();
            if (Match(TokenType.Print)) return PrintStatement();
            if (Match(TokenType.Return)) return ReturnStatement();
            if (Match(TokenType.While)) return WhileStatement();
            if (Match(TokenType.LeftBrace)) return new Statement.Block(Block());
            return ExpressionStatement();
        }

        /// <summary>
        /// A for loop is turned into a block with the initializer and a while loop.
        /// </summary>
        private Statement ForStatement()
        {
            // Example: for (var i = 0; i < 3; i = i + 1) print i; becomes Block{ Var i, While(i <
            // 3, Block{ Print i, Expression(i = i + 1) }) }.
            Consume(TokenType.LeftParen, "Expect '(' after 'for'.");
            // VarDeclaration and ExpressionStatement consume their own ';', so only an empty
            // initializer has to match the Semicolon here.
            Statement initializer;
            if (Match(TokenType.Semicolon))
                initializer = null;
            else if (Match(TokenType.Var))
                initializer = VarDeclaration();
            else
                initializer = ExpressionStatement();

            var condition = Check(TokenType.Semicolon) ? null : ParseExpression();
            Consume(TokenType.Semicolon, "Expect ';' after loop condition.");
            var increment = Check(TokenType.RightParen) ? null : ParseExpression();
            Consume(TokenType.RightParen, "Expect ')' after for clauses.");

            var body = ParseStatement();
            // The increment is appended after the body in a new block, so it runs at the end of
            // every pass.
            if (increment != null)
                body = new Statement.Block(new List<Statement> { body, new Statement.Expression(increment) });
            // A missing condition becomes a true literal, so for (;;) is a while(true).
            body = new Statement.While(condition ?? new Expression.Literal(true), body);
            // The outer block puts the initializer before the loop, so it runs once.
            if (initializer != null)
                body = new Statement.Block(new List<Statement> { initializer, body });
            return body;
        }

        private Statement IfStatement()
        {
            Consume(TokenType.LeftParen, "Expect '(' after 'if'.");
            var condition = ParseExpression();
            Consume(TokenType.RightParen, "Expect ')' after if condition.");
            var thenBranch = ParseStatement();
            // The innermost IfStatement checks for 'else' first, so a dangling else binds to the
            // nearest if.
            var elseBranch = Match(TokenType.Else) ? ParseStatement() : null;
            return new Statement.If(condition, thenBranch, elseBranch);
        }

        private Statement PrintStatement()
        {
            var value = ParseExpression();
            Consume(TokenType.Semicolon, "Expect ';' after value.");
            return new Statement.Print(value);
        }

        private Statement ReturnStatement()
        {
            // Previous() is the 'return' token just matched. It is kept in the node along with its
            // line.
            var keyword = Previous();
            var value = Check(TokenType.Semicolon) ? null : ParseExpression();
            Consume(TokenType.Semicolon, "Expect ';' after return value.");
            return new Statement.Return(keyword, value);
        }

        private Statement WhileStatement()
        {
            Consume(TokenType.LeftParen, "Expect '(' after 'while'.");
            var condition = ParseExpression();
            Consume(TokenType.RightParen, "Expect ')' after condition.");
            return new Statement.While(condition, ParseStatement());
        }

        /// <summary>
        /// Called after '{' is consumed. Items go through Declaration, so blocks may hold var, fun
        /// and class. Stopping at end of input lets Consume report a missing '}'.
        /// </summary>
        private List<Statement> Block()
        {
            var statements = new List<Statement>();
            while (!Check(TokenType.RightBrace) && !IsAtEnd)
            {
                var declaration = Declaration();
                if (declaration != null)
                    statements.Add(declaration);
            }
            Consume(TokenType.RightBrace, "Expect '}' after block.");
            return statements;
        }

        private Statement ExpressionStatement()
        {
            var expr = ParseExpression();
            Consume(TokenType.Semicolon, "Expect ';' after expression.");
            return new Statement.Expression(expr);
        }

        #endregion

        #region Expressions

        private Expression ParseExpression() => Assignment();

        /// <summary>
        /// Parses the left side at Or level and, if '=' follows, recurses for the right side, which
        /// makes assignment right-associative: a = b = 1 gives Assign(a, Assign(b, 1)). Only then
        /// is the left side checked: a Variable becomes Assign, and a Get such as p.x becomes
        /// Set(p, x, value).
        /// </summary>
        private Expression Assignment()
        {
            var expr = Or();
            if (Match(TokenType.Equal))
            {
                var equals = Previous();
                var value = Assignment();
                if (expr is Expression.Variable variable)
                    return new Expression.Assign(variable.Name, value);
                if (expr is Expression.Get get)
                    return new Expression.Set(get.Target, get.Name, value);
                // Logged but not thrown: the parser is not confused, it only can't assign.
                Error(equals, "Invalid assignment target.");
            }
            // After an invalid target, the left side is returned and the parsed right side is
            // dropped, and parsing goes on with no unwinding.
            return expr;
        }

        /// <summary>
        /// 'or' binds looser than 'and': a or b and c gives Logical(a, or, Logical(b, and, c)).
        /// </summary>
        private Expression Or()
        {
            var expr = And();
            while (Match(TokenType.Or))
                expr = new Expression.Logical(expr, Previous(), And());
            return expr;
        }

        private Expression And()
        {
            var expr = Equality();
            while (Match(TokenType.And))
                expr = new Expression.Logical(expr, Previous(), Equality());
            return expr;
        }

        /// <summary>
        /// Each binary level loops, so chains build to the left: 1 == 2 == 3 is Binary(Binary(1 ==
        /// 2) == 3).
        /// </summary>
        private Expression Equality()
        {
            var expr = Comparison();
            while (Match(TokenType.BangEqual, TokenType.EqualEqual))
                expr = new Expression.Binary(expr, Previous(), Comparison());
            return expr;
        }

        private Expression Comparison()
        {
            var expr = Term();
            while (Match(TokenType.Greater, TokenType.GreaterEqual, TokenType.Less, TokenType.LessEqual))
                expr = new Expression.Binary(expr, Previous(), Term());
            return expr;
        }

        private Expression Term()
        {
            var expr = Factor();
            while (Match(TokenType.Minus, TokenType.Plus))
                expr = new Expression.Binary(expr, Previous(), Factor());
            return expr;
        }

        /// <summary>
        /// Percent shares precedence with '*' and '/': a + b % c groups as a + (b % c).
        /// </summary>
        private Expression Factor()
        {
            var expr = Unary();
            while (Match(TokenType.Slash, TokenType.Star, TokenType.Percent))
                expr = new Expression.Binary(expr, Previous(), Unary());
            return expr;
        }

        /// <summary>
        /// Prefix operators recurse on themselves and bind tighter than Factor, so -a * b is (-a) *
        /// b.
        /// </summary>
        private Expression Unary()
        {
            if (Match(TokenType.Bang, TokenType.Minus))
                return new Expression.Unary(Previous(), Unary());
            return Call();
        }

        /// <summary>
        /// Postfix calls and property reads are applied left to right in one loop: a.b(c).d becomes
        /// Get(Call(Get(a, b), [c]), d).
        /// </summary>
        private Expression Call()
        {
            var expr = Primary();
            while (true)
            {
                if (Match(TokenType.LeftParen))
                {
                    var arguments = new List<Expression>();
                    if (!Check(TokenType.RightParen))
                    {
                        do
                        {
                            arguments.Add(ParseExpression());
                        } while (Match(TokenType.Comma));
                    }
                    // The closing ')' is kept as the Call node's Paren.
                    var paren = Consume(TokenType.RightParen, "Expect ')' after arguments.");
                    expr = new Expression.Call(expr, paren, arguments);
                }
                else if (Match(TokenType.Dot))
                {
                    expr = new Expression.Get(expr, Consume(TokenType.Identifier, "Expect property name after '.'."));
                }
                else
                {
                    return expr;
                }
            }
        }

        private Expression Primary()
        {
            if (Match(TokenType.False)) return new Expression.Literal(false);
            if (Match(TokenType.True)) return new Expression.Literal(true);
            if (Match(TokenType.Nil)) return new Expression.Literal(null);
            // Number and String tokens carry the value the scanner already parsed, a double or a
            // string.
            if (Match(TokenType.Number, TokenType.String)) return new Expression.Literal(Previous().Literal);
            if (Match(TokenType.This)) return new Expression.This(Previous());
            if (Match(TokenType.Identifier)) return new Expression.Variable(Previous());
            if (Match(TokenType.LeftParen))
            {
                var expr = ParseExpression();
                Consume(TokenType.RightParen, "Expect ')' after expression.");
                return new Expression.Grouping(expr);
            }
            // No rule matched, so the error is reported at the current token without consuming it.
            // Synchronize then skips past it.
            throw Error(Peek(), "Expect expression.");
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Types are tried in order, and at most one token is consumed.
        /// </summary>
        private bool Match(params TokenType[] types)
        {
            foreach (var type in types)
            {
                if (Check(type))
                {
                    Advance();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the consumed token. On a mismatch it throws the error that Error has just
        /// logged.
        /// </summary>
        private Token Consume(TokenType type, string message)
        {
            if (Check(type)) return Advance();
            throw Error(Peek(), message);
        }

        /// <summary>
        /// Always false at end, so even Check(TokenType.Eof) never matches.
        /// </summary>
        private bool Check(TokenType type) => !IsAtEnd && Peek().Type == type;

        /// <summary>
        /// The cursor stays put at end, and Previous() is then returned again.
        /// </summary>
        private Token Advance()
        {
            if (!IsAtEnd) _current++;
            return Previous();
        }

        /// <summary>
        /// A token list without a closing Eof ends at its last token.
        /// </summary>
        private bool IsAtEnd => _current >= _tokens.Count || Peek().Type == TokenType.Eof;

        /// <summary>
        /// Reading past the list yields a fresh Eof token instead of an index error.
        /// </summary>
        private Token Peek() => _current < _tokens.Count ? _tokens[_current] : new Token(TokenType.Eof, string.Empty);

        /// <summary>
        /// Only valid once at least one token has been consumed.
        /// </summary>
        private Token Previous() => _tokens[_current - 1];

        /// <summary>
        /// Returns the exception instead of throwing it, so Assignment can log an error without
        /// unwinding. Example message: "Parse error at ')': Expect expression." logged at that
        /// token's line.
        /// </summary>
        private static ParseError Error(Token token, string message)
        {
            var where = token.Type == TokenType.Eof ? " at end" : " at '" + token.Lexeme + "'";
            Logger.Error(token.Line, "Parse error" + where + ": " + message);
            return new ParseError();
        }

        /// <summary>
        /// Skips tokens up to the start of the next statement.
        /// </summary>
        private void Synchronize()
        {
            // The first Advance skips the token that failed. The scan then stops just after a ';'
            // or just before a keyword that can begin a statement.
            Advance();
            while (!IsAtEnd)
            {
                if (Previous().Type == TokenType.Semicolon) return;
                switch (Peek().Type)
                {
                    case TokenType.Class:
                    case TokenType.Fun:
                    case TokenType.Var:
                    case TokenType.For:
                    case TokenType.If:
                    case TokenType.While:
                    case TokenType.Print:
                    case TokenType.Return:
                        return;
                }
                Advance();
            }
        }

        #endregion
    }
}
