/*
 * Immutable token holding its TokenType, source text, optional literal value and line number; the
 * two-argument constructor leaves Literal null and Line zero.
 */
namespace Renlerio.Imaging.Script.Parsing
{
    public sealed class Token
    {
        public Token(TokenType type, string lexeme) : this(type, lexeme, null, 0)
        {
        }

        public Token(TokenType type, string lexeme, object literal, int line)
        {
            Type = type;
            Lexeme = lexeme;
            Literal = literal;
            Line = line;
        }

        public TokenType Type { get; }

        public string Lexeme { get; }

        /// <summary>
        /// The value of a string or number token (string or double).
        /// </summary>
        public object Literal { get; }

        public int Line { get; }

        public override string ToString()
        {
            // A null Literal concatenates as empty text, so the result then ends with a trailing
            // space.
            return Type + " " + Lexeme + " " + Literal;
        }
    }
}
