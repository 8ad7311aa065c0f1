/*
 * Describes one token of a boolean formula: flags say which kind it is (identifier, literal,
 * operator, parenthesis or invalid), alongside its text and an optional value.
 */
namespace Renlerio.MPC.Common.BoolExprParser
{
    /// <summary>
    /// Defines a Token in a formula expression
    /// </summary>
    public interface IParseToken
    {
        bool IsIdentifier { get; }
        bool IsLiteral { get; }
        bool IsOperator { get; }
        bool IsOperatorAnd { get; }
        bool IsOperatorOr { get; }
        bool IsOperatorNot { get; }
        bool IsInvalid { get; }
        bool IsParenthesisOpen { get; }
        bool IsParenthesisClose { get; }
        string Text { get; }
        bool? Value { get; }
    }
}
