/*
 * Lists every kind a Token can carry, grouped as single-character punctuation,
 * one-or-two-character operators, literals, reserved keywords and the end-of-input marker Eof.
 */
namespace Renlerio.Imaging.Script.Parsing
{
    public enum TokenType
    {
        // Single-character tokens.
        LeftParen, RightParen, LeftBrace, RightBrace,
        Comma, Dot, Minus, Plus, Semicolon, Slash, Star, Percent,

        // One or two character tokens.
        Bang, BangEqual,
        Equal, EqualEqual,
        Greater, GreaterEqual,
        Less, LessEqual,

        // Literals.
        Identifier, String, Number,

        // Keywords.
        And, Class, Else, False, Fun, For, If, Nil, Or,
        Print, Return, This, True, Var, While,

        Eof
    }
}
