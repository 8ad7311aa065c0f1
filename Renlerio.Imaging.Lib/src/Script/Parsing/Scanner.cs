/*
 * Scans the whole source once, in the constructor, into the list exposed by Tokens. Each pass of
 * ScanTokens sets _start to the current position, and ScanToken consumes one lexeme and adds at
 * most one token; whitespace, comments and errors add none. The text from _start to _current is
 * the lexeme that AddToken records. _line counts every newline consumed so far, including those
 * inside strings and block comments, so a token records the line on which it ends.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Renlerio.Imaging.Script.Parsing
{
    /// <summary>
    /// Turns script source into tokens, ending with an Eof token. Strings may use double or single
    /// quotes (single quotes fit inside XML attributes); "&amp;&amp;", "||" and "null" stand for
    /// "and", "or" and "nil". Errors are logged and the offending character skipped.
    /// </summary>
    public sealed class Scanner
    {
        /// <summary>
        /// Checked only after a whole identifier is read, so "classy" or "iffy" stay identifiers.
        /// </summary>
        private static readonly Dictionary<string, TokenType> Keywords = new Dictionary<string, TokenType>
        {
            { "and", TokenType.And }, { "class", TokenType.Class }, { "else", TokenType.Else },
            { "false", TokenType.False }, { "for", TokenType.For }, { "fun", TokenType.Fun },
            { "if", TokenType.If }, { "nil", TokenType.Nil }, { "null", TokenType.Nil }, { "or", TokenType.Or },
            { "print", TokenType.Print }, { "return", TokenType.Return }, { "this", TokenType.This },
            { "true", TokenType.True }, { "var", TokenType.Var }, { "while", TokenType.While }
        };

        private readonly string _source;
        private readonly List<Token> _tokens = new List<Token>();
        private int _start;
        private int _current;
        private int _line = 1;

        public Scanner(string source)
        {
            // A null source is read as empty and yields only the Eof token.
            _source = source ?? string.Empty;
            ScanTokens();
        }

        public List<Token> Tokens => _tokens;

        private void ScanTokens()
        {
            while (!IsAtEnd)
            {
                _start = _current;
                ScanToken();
            }
            // Eof is always appended with the final line, even after errors, so the parser always
            // finds an end marker.
            _tokens.Add(new Token(TokenType.Eof, string.Empty, null, _line));
        }

        private bool IsAtEnd => _current >= _source.Length;

        private void ScanToken()
        {
            char c = Advance();
            switch (c)
            {
                case '(': AddToken(TokenType.LeftParen); break;
                case ')': AddToken(TokenType.RightParen); break;
                case '{': AddToken(TokenType.LeftBrace); break;
                case '}': AddToken(TokenType.RightBrace); break;
                case ',': AddToken(TokenType.Comma); break;
                case '.': AddToken(TokenType.Dot); break;
                case '-': AddToken(TokenType.Minus); break;
                case '+': AddToken(TokenType.Plus); break;
                case ';': AddToken(TokenType.Semicolon); break;
                case '*': AddToken(TokenType.Star); break;
                case '%': AddToken(TokenType.Percent); break;
                // One character of lookahead: "!=" gives one BangEqual token, and a lone "!" gives
                // Bang.
                case '!': AddToken(Match('=') ? TokenType.BangEqual : TokenType.Bang); break;
                case '=': AddToken(Match('=') ? TokenType.EqualEqual : TokenType.Equal); break;
                case '<': AddToken(Match('=') ? TokenType.LessEqual : TokenType.Less); break;
                case '>': AddToken(Match('=') ? TokenType.GreaterEqual : TokenType.Greater); break;
                case '&':
                case '|':
                    // A doubled '&' or '|' gives And or Or with lexeme "&&" or "||". A single one
                    // is logged and dropped.
                    if (Match(c))
                        AddToken(c == '&' ? TokenType.And : TokenType.Or);
                    else
                        Logger.Error(_line, "Unexpected character '" + c + "'.");
                    break;
                case '/':
                    // A line comment stops before the '\n', so the newline case below still counts
                    // the line.
                    if (Match('/'))
                    {
                        while (Peek() != '\n' && !IsAtEnd) Advance();
                    }
                    else if (Match('*'))
                    {
                        while (!IsAtEnd && !(Peek() == '*' && PeekNext() == '/'))
                        {
                            if (Advance() == '\n') _line++;
                        }
                        if (IsAtEnd)
                            Logger.Error(_line, "Unterminated comment.");
                        else
                            _current += 2;
                    }
                    else
                    {
                        AddToken(TokenType.Slash);
                    }
                    break;
                case ' ':
                case '\r':
                case '\t':
                    break;
                case '\n':
                    _line++;
                    break;
                case '"':
                case '\'':
                    ScanString(c);
                    break;
                default:
                    if (char.IsDigit(c))
                        ScanNumber();
                    else if (IsAlpha(c))
                        ScanIdentifier();
                    else
                        Logger.Error(_line, "Unexpected character '" + c + "'.");
                    break;
            }
        }

        /// <summary>
        /// The opening quote is already consumed. The other quote kind may appear inside, and there
        /// are no escapes. An unterminated string is logged, adds no token and uses up the rest of
        /// the source.
        /// </summary>
        private void ScanString(char quote)
        {
            while (Peek() != quote && !IsAtEnd)
            {
                if (Peek() == '\n') _line++;
                Advance();
            }

            if (IsAtEnd)
            {
                Logger.Error(_line, "Unterminated string.");
                return;
            }

            Advance();
            // The quotes are cut off. For 'ab', _start = 0 and _current = 4, so Substring(1, 4 - 0
            // - 2) gives "ab".
            AddToken(TokenType.String, _source.Substring(_start + 1, _current - _start - 2));
        }

        /// <summary>
        /// The first digit is already consumed. A fraction is taken only when a digit follows the
        /// '.', so "1.5" is one Number but "1." is Number 1 then Dot. The invariant culture makes
        /// '.' the decimal point whatever the machine's locale.
        /// </summary>
        private void ScanNumber()
        {
            while (char.IsDigit(Peek())) Advance();
            if (Peek() == '.' && char.IsDigit(PeekNext()))
            {
                Advance();
                while (char.IsDigit(Peek())) Advance();
            }
            AddToken(TokenType.Number, double.Parse(_source.Substring(_start, _current - _start), CultureInfo.InvariantCulture));
        }

        private void ScanIdentifier()
        {
            while (IsAlpha(Peek()) || char.IsDigit(Peek())) Advance();
            var text = _source.Substring(_start, _current - _start);
            AddToken(Keywords.TryGetValue(text, out var type) ? type : TokenType.Identifier);
        }

        /// <summary>
        /// char.IsLetter admits non-ASCII letters. Digits are allowed only after the first
        /// character.
        /// </summary>
        private static bool IsAlpha(char c) => char.IsLetter(c) || c == '_';

        private char Advance() => _source[_current++];

        private bool Match(char expected)
        {
            if (IsAtEnd || _source[_current] != expected) return false;
            _current++;
            return true;
        }

        /// <summary>
        /// Returns '\0' at end, which no scanning loop treats as a match, so the loops stop.
        /// </summary>
        private char Peek() => IsAtEnd ? '\0' : _source[_current];

        /// <summary>
        /// Looks two characters ahead and also returns '\0' past the end.
        /// </summary>
        private char PeekNext() => _current + 1 >= _source.Length ? '\0' : _source[_current + 1];

        private void AddToken(TokenType type, object literal = null)
        {
            _tokens.Add(new Token(type, _source.Substring(_start, _current - _start), literal, _line));
        }
    }
}
