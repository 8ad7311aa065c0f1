/*
 * Turns formula text into a flat list of LexToken, each with its kind, its text, a parsed value
 * where there is one and its position in the source, always ending with an End token. Tokenize
 * scans left to right, skips whitespace and picks a branch by the first character. Bracket forms
 * go to readBracket, which hands property references to PropertyReference.TryParse. Malformed
 * input throws FormulaSyntaxException carrying the character position where the problem starts.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Renlerio.CalcEngine.Parsing
{
    /// <summary>
    /// Boolean and Name are told apart by whether a '(' follows the word.
    /// </summary>
    public enum LexTokenKind
    {
        Number,
        String,
        Boolean,
        Name,
        /// <summary>
        /// "[Cat.Prop]" or "[.Prop]".
        /// </summary>
        PropertyReference,
        /// <summary>
        /// "[@…]".
        /// </summary>
        LiteralToken,
        /// <summary>
        /// "[&amp;…]".
        /// </summary>
        SpecialToken,
        Operator,
        OpenParen,
        CloseParen,
        Comma,
        End,
    }

    /// <summary>
    /// Immutable; Start and Length locate the token in the source text, and Value holds the double,
    /// string, bool or PropertyReference for the kinds that have one, null otherwise.
    /// </summary>
    public sealed class LexToken
    {
        public LexToken(LexTokenKind kind, string text, object value, int start, int length)
        {
            Kind = kind;
            Text = text;
            Value = value;
            Start = start;
            Length = length;
        }

        public LexTokenKind Kind { get; }

        /// <summary>
        /// The token as written, except strings: their value without quotes.
        /// </summary>
        public string Text { get; }

        public object Value { get; }

        public int Start { get; }

        public int Length { get; }

        public override string ToString() => $"{Kind} '{Text}' @{Start}";
    }

    /// <summary>
    /// The message gets the position appended as "(at n)" while Position keeps it as a number;
    /// handlers of FormatException also catch this.
    /// </summary>
    public class FormulaSyntaxException : FormatException
    {
        public FormulaSyntaxException(string message, int position) : base($"{message} (at {position})")
        {
            Position = position;
        }

        public int Position { get; }
    }

    /// <summary>
    /// Splits formula text into tokens: numbers ("1", "1.5", ".5", "2e3"), strings ("a""b" holds
    /// a"b), TRUE/FALSE, names, bracket references and tokens, operators and punctuation.
    /// </summary>
    public static class FormulaLexer
    {
        /// <summary>
        /// Two-character operators come first because Array.Find takes the first match; otherwise
        /// "&lt;=" would lex as "&lt;" then "=".
        /// </summary>
        private static readonly string[] _operators = { "<>", "<=", ">=", "=", "<", ">", "+", "-", "*", "/", "^", "&" };

        public static IList<LexToken> Tokenize(string text)
        {
            var tokens = new List<LexToken>();
            int p = 0;
            while (true)
            {
                while (p < text.Length && char.IsWhiteSpace(text[p])) p++;
                // End is appended at the text length, so the list is never empty and always ends
                // with it.
                if (p >= text.Length)
                {
                    tokens.Add(new LexToken(LexTokenKind.End, string.Empty, null, p, 0));
                    return tokens;
                }
                char c = text[p];
                int start = p;
                // A number starts with a digit or a point followed by a digit; a lone '.' falls
                // through to the operator branch and throws.
                if (char.IsDigit(c) || (c == '.' && p + 1 < text.Length && char.IsDigit(text[p + 1])))
                {
                    while (p < text.Length && char.IsDigit(text[p])) p++;
                    if (p < text.Length && text[p] == '.') { p++; while (p < text.Length && char.IsDigit(text[p])) p++; }
                    // An exponent is taken only when digits follow the e or its sign; in "2e" the
                    // e is left to start a name.
                    if (p < text.Length && (text[p] == 'e' || text[p] == 'E'))
                    {
                        int q = p + 1;
                        if (q < text.Length && (text[q] == '+' || text[q] == '-')) q++;
                        if (q < text.Length && char.IsDigit(text[q]))
                        {
                            p = q;
                            while (p < text.Length && char.IsDigit(text[p])) p++;
                        }
                    }
                    string num = text.Substring(start, p - start);
                    // Invariant parsing makes '.' the decimal point whatever the current culture.
                    tokens.Add(new LexToken(LexTokenKind.Number, num, double.Parse(num, System.Globalization.CultureInfo.InvariantCulture), start, p - start));
                }
                else if (c == '"')
                {
                    var sb = new StringBuilder();
                    p++;
                    while (true)
                    {
                        // An opening quote with no closing one throws at the quote's position.
                        if (p >= text.Length) throw new FormulaSyntaxException("Unterminated string", start);
                        if (text[p] == '"')
                        {
                            // A doubled quote stands for one quote and does not end the string.
                            if (p + 1 < text.Length && text[p + 1] == '"') { sb.Append('"'); p += 2; continue; }
                            p++;
                            break;
                        }
                        sb.Append(text[p++]);
                    }
                    tokens.Add(new LexToken(LexTokenKind.String, sb.ToString(), sb.ToString(), start, p - start));
                }
                else if (c == '[')
                {
                    tokens.Add(readBracket(text, ref p));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (p < text.Length && (char.IsLetterOrDigit(text[p]) || text[p] == '_')) p++;
                    string name = text.Substring(start, p - start);
                    int next = p;
                    while (next < text.Length && char.IsWhiteSpace(text[next])) next++;
                    // Whitespace between a name and '(' still makes it a call, so "TRUE ()" gives
                    // a Name while TRUE alone gives a Boolean.
                    bool isCall = next < text.Length && text[next] == '(';
                    if (!isCall && (name.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || name.Equals("FALSE", StringComparison.OrdinalIgnoreCase)))
                        tokens.Add(new LexToken(LexTokenKind.Boolean, name, name.Equals("TRUE", StringComparison.OrdinalIgnoreCase), start, p - start));
                    else
                        tokens.Add(new LexToken(LexTokenKind.Name, name, null, start, p - start));
                }
                else if (c == '(' || c == ')' || c == ',')
                {
                    p++;
                    tokens.Add(new LexToken(c == '(' ? LexTokenKind.OpenParen : c == ')' ? LexTokenKind.CloseParen : LexTokenKind.Comma, c.ToString(), null, start, 1));
                }
                else
                {
                    // Picks the first operator in _operators whose characters match the text at p.
                    string op = Array.Find(_operators, o => string.CompareOrdinal(text, p, o, 0, o.Length) == 0);
                    if (op == null) throw new FormulaSyntaxException($"Unexpected character '{c}'", p);
                    p += op.Length;
                    tokens.Add(new LexToken(LexTokenKind.Operator, op, null, start, op.Length));
                }
            }
        }

        private static LexToken readBracket(string text, ref int p)
        {
            int start = p;
            // "[@"text"]" may hold ']' inside its quotes
            if (p + 2 < text.Length && text[p + 1] == '@' && text[p + 2] == '"')
            {
                // A quoted literal token ends at the next quote, which must be followed by ']';
                // any ']' before that quote belongs to the literal.
                int close = text.IndexOf('"', p + 3);
                if (close < 0 || close + 1 >= text.Length || text[close + 1] != ']') throw new FormulaSyntaxException("Unterminated literal token", start);
                p = close + 2;
            }
            else
            {
                // Other bracket forms end at the first ']', so they cannot contain one.
                int close = text.IndexOf(']', p);
                if (close < 0) throw new FormulaSyntaxException("']' expected", start);
                p = close + 1;
            }
            string token = text.Substring(start, p - start);
            // "[@" without a quote is also a LiteralToken, ended by the first ']'.
            if (token.StartsWith("[@")) return new LexToken(LexTokenKind.LiteralToken, token, null, start, token.Length);
            if (token.StartsWith("[&")) return new LexToken(LexTokenKind.SpecialToken, token, null, start, token.Length);
            // Anything else must contain a '.' and parse as a PropertyReference, or it throws at
            // the opening bracket.
            if (!token.Contains(".") || !PropertyReference.TryParse(token, out var reference))
                throw new FormulaSyntaxException($"Invalid property reference {token}", start);
            // Text is the reference's ToString, which may differ from the source, while Length
            // still covers the source characters.
            return new LexToken(LexTokenKind.PropertyReference, reference.ToString(), reference, start, token.Length);
        }
    }
}
