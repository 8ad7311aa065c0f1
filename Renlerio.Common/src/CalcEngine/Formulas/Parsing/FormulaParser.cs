/*
 * Parses formula text by recursive descent over the tokens from FormulaLexer. State is a cursor
 * over the tokens, each precedence level is a parseBinary call that delegates to the next tighter
 * level, and the chain ends in parseUnary, parsePrimary and parseCall. Every node records a
 * (start, length) span in the source text and a value type taken from its level. Calls are
 * classified as internal or external at parse time, and built-in aggregate arguments are flagged
 * here. Syntax errors are thrown as FormulaSyntaxException with the offending token's position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Renlerio.CalcEngine.Functions;
using Renlerio.CalcEngine.Parsing;

namespace Renlerio.CalcEngine.Formulas.Parsing
{
    public interface IFormulaParser
    {
        /// <summary>
        /// Throws FormulaSyntaxException when the text is no formula.
        /// </summary>
        FormulaTree Parse(string formulaText);
    }

    /// <summary>
    /// Rewrites a parsed formula before it is used; true when the tree was changed.
    /// </summary>
    public interface IFormulaParseModifier
    {
        bool ModifyFormulaTree(string formulaId, FormulaTree tree);
    }

    /// <summary>
    /// Parses the formula language, from lowest to highest precedence: comparisons (= &lt;&gt;
    /// &lt; &gt; &lt;= &gt;=), concatenation (&amp;), + -, * /, ^, then signs, parentheses,
    /// literals, property references "[Cat.Prop]"/"[.Prop]", tokens "[@…]"/"[&amp;…]" and calls
    /// "NAME(args)". A leading "=" is allowed. Calls of the engine's built-in functions become
    /// internal calls, all others external.
    /// </summary>
    public class FormulaParser : IFormulaParser
    {
        public FormulaTree Parse(string formulaText)
        {
            // Null throws ArgumentNullException, not a syntax error, which is why
            // CalculationEngine passes empty text for null code.
            if (formulaText == null) throw new ArgumentNullException(nameof(formulaText));
            var state = new State(FormulaLexer.Tokenize(formulaText));
            if (state.Peek.Kind == LexTokenKind.Operator && state.Peek.Text == "=") state.Next();
            // Empty text, or "=" alone, is an empty formula reported at position 0.
            if (state.Peek.Kind == LexTokenKind.End) throw new FormulaSyntaxException("Empty formula", 0);
            var root = parseComparison(state);
            // Text left over after a complete expression is an error: "1 2" fails at '2'.
            if (state.Peek.Kind != LexTokenKind.End)
                throw new FormulaSyntaxException($"Unexpected '{state.Peek.Text}'", state.Peek.Start);
            return new FormulaTree(formulaText, root);
        }

        private sealed class State
        {
            private readonly IList<LexToken> _tokens;
            private int _index;

            public State(IList<LexToken> tokens) { _tokens = tokens; }

            public LexToken Peek => _tokens[_index];

            /// <summary>
            /// Never moves past the last token, so reading at the end keeps returning it and
            /// parsePrimary reports the end of the formula.
            /// </summary>
            public LexToken Next() => _tokens[_index < _tokens.Count - 1 ? _index++ : _index];

            public bool IsOperator(params string[] ops) => Peek.Kind == LexTokenKind.Operator && Array.IndexOf(ops, Peek.Text) >= 0;
        }

        /// <summary>
        /// Comparisons bind loosest: "1+2=3" parses as (1+2)=3.
        /// </summary>
        private static FormulaNode parseComparison(State s) => parseBinary(s, parseConcatenation, typeof(bool), "=", "<>", "<", ">", "<=", ">=");

        private static FormulaNode parseConcatenation(State s) => parseBinary(s, parseAdditive, typeof(string), "&");

        private static FormulaNode parseAdditive(State s) => parseBinary(s, parseMultiplicative, typeof(double), "+", "-");

        private static FormulaNode parseMultiplicative(State s) => parseBinary(s, parseExponent, typeof(double), "*", "/");

        private static FormulaNode parseExponent(State s) => parseBinary(s, parseUnary, typeof(double), "^");

        // left associative, as the product's formula grammar
        private static FormulaNode parseBinary(State s, Func<State, FormulaNode> operand, Type valueType, params string[] ops)
        {
            // Operators at one level fold to the left: "8-3-2" is (8-3)-2, giving 3, and "2^3^2"
            // is (2^3)^2, giving 64.
            var left = operand(s);
            while (s.IsOperator(ops))
            {
                var op = s.Next();
                var right = operand(s);
                // The node's span runs from the start of the left operand to the end of the right
                // one.
                left = new FormulaNode(FormulaNodeType.Operator, op.Text, valueType, false, false, (left.Position.start, right.Position.start + right.Position.length - left.Position.start), left, right);
            }
            return left;
        }

        private static FormulaNode parseUnary(State s)
        {
            // A sign binds tighter than ^, since parseExponent takes its operands from here:
            // "-2^2" is (-2)^2, giving 4; repeated signs nest.
            if (s.IsOperator("+", "-"))
            {
                var op = s.Next();
                var operand = parseUnary(s);
                return new FormulaNode(FormulaNodeType.Operator, op.Text, typeof(double), false, false, (op.Start, operand.Position.start + operand.Position.length - op.Start), operand);
            }
            return parsePrimary(s);
        }

        private static FormulaNode parsePrimary(State s)
        {
            var t = s.Next();
            switch (t.Kind)
            {
                case LexTokenKind.Number:
                    // The token is rewritten in round-trip form, so "1.50" becomes "1.5".
                    return new FormulaNode(FormulaNodeType.Literal, ((double)t.Value).ToString("R", CultureInfo.InvariantCulture), typeof(double), false, false, (t.Start, t.Length));
                case LexTokenKind.String:
                    return new FormulaNode(FormulaNodeType.Literal, t.Text, typeof(string), false, false, (t.Start, t.Length));
                case LexTokenKind.Boolean:
                    return new FormulaNode(FormulaNodeType.Literal, ((bool)t.Value) ? "TRUE" : "FALSE", typeof(bool), false, false, (t.Start, t.Length));
                case LexTokenKind.PropertyReference:
                    return new FormulaNode(FormulaNodeType.CalcProperty, t.Text, null, false, false, (t.Start, t.Length));
                case LexTokenKind.LiteralToken:
                    return new FormulaNode(FormulaNodeType.LiteralToken, t.Text, null, false, false, (t.Start, t.Length));
                case LexTokenKind.SpecialToken:
                    return new FormulaNode(FormulaNodeType.Special, t.Text, null, false, false, (t.Start, t.Length));
                case LexTokenKind.OpenParen:
                    // Parentheses create no node of their own; the inner node keeps its span
                    // without them.
                    var inner = parseComparison(s);
                    expect(s, LexTokenKind.CloseParen, "')'");
                    return inner;
                case LexTokenKind.Name:
                    return parseCall(s, t);
                default:
                    throw new FormulaSyntaxException(t.Kind == LexTokenKind.End ? "Unexpected end of formula" : $"Unexpected '{t.Text}'", t.Start);
            }
        }

        private static FormulaNode parseCall(State s, LexToken name)
        {
            // A name must be followed by "(", so a bare name is a syntax error.
            expect(s, LexTokenKind.OpenParen, "'('");
            var args = new List<FormulaNode>();
            if (s.Peek.Kind != LexTokenKind.CloseParen)
            {
                while (true)
                {
                    // A comma or ")" where an argument should start gives an EmptyArgument:
                    // "F(,1)" has an empty first argument and "F(1,)" an empty second; "F()" has
                    // none.
                    args.Add(s.Peek.Kind == LexTokenKind.Comma || s.Peek.Kind == LexTokenKind.CloseParen
                        ? new FormulaNode(FormulaNodeType.EmptyArgument, string.Empty, (s.Peek.Start, 0))
                        : parseComparison(s));
                    if (s.Peek.Kind != LexTokenKind.Comma) break;
                    s.Next();
                }
            }
            var close = expect(s, LexTokenKind.CloseParen, "')'");
            bool isBuiltIn = BuiltInFunctions.IsBuiltIn(name.Text);
            // Only built-in functions get their aggregate flags here; CalculationEngine sets them
            // for external calls after parsing.
            bool isAggregate = isBuiltIn && BuiltInFunctions.IsAggregate(name.Text);
            for (int i = 0; i < args.Count; i++) args[i].IsAggregateArgument = isBuiltIn && BuiltInFunctions.IsAggregateArgument(name.Text, i);
            // The function name is stored uppercase, and the span runs from the name through the
            // closing parenthesis.
            return new FormulaNode(isBuiltIn ? FormulaNodeType.InternalFunctionCall : FormulaNodeType.ExternalFunctionCall,
                name.Text.ToUpperInvariant(), null, isAggregate, false, (name.Start, close.Start + 1 - name.Start), args.ToArray());
        }

        private static LexToken expect(State s, LexTokenKind kind, string what)
        {
            // Errors are reported at the token found; the cursor advances only on a match.
            if (s.Peek.Kind != kind) throw new FormulaSyntaxException($"{what} expected", s.Peek.Start);
            return s.Next();
        }
    }
}
