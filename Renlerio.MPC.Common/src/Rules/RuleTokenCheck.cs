/*
 * Classifies rule expression tokens as boolean operators, parentheses or literal booleans.
 */
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Rules
{
  public static class RuleTokenCheck
  {
    /// <summary>
    /// The null or whitespace check runs first, so IsAnd, IsOr and IsNot only get a non-blank token
    /// from here. When they are called directly, they get no such check.
    /// </summary>
    public static bool IsOperator(string text)
    {
      return string.IsNullOrWhiteSpace(text)
        ? false
        : IsAnd(text) || IsOr(text) || IsNot(text);
    }

    public static bool IsOr(string text)
    {
      return text.IsEqualTo("OR");
    }

    public static bool IsAnd(string text)
    {
      return text.IsEqualTo("AND");
    }

    public static bool IsNot(string text)
    {
      return text.IsEqualTo("NOT");
    }

    public static bool IsParen(string text)
    {
      return IsOpenParen(text) || IsCloseParen(text);
    }

    /// <summary>
    /// The parenthesis checks use plain string equality, so a token with padding such as " (" does
    /// not count.
    /// </summary>
    public static bool IsOpenParen(string text)
    {
      return text == "(";
    }

    public static bool IsCloseParen(string text)
    {
      return text == ")";
    }

    /// <summary>
    /// Blank input returns false before IsEqualTo compares the token with "true" and "false".
    /// </summary>
    internal static bool IsLiteralBoolean(string text)
    {
      return string.IsNullOrWhiteSpace(text)
        ? false
        : text.IsEqualTo("true") || text.IsEqualTo("false");
    }
  }
}
