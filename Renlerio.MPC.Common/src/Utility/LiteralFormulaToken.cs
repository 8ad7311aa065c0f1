/*
 * Base class and factory for literal formula tokens, which formula text writes as [@value]. Create
 * builds a token from a type and a value. Parse reads the formula form back: a quoted value
 * becomes text, a value bool.TryParse accepts becomes a boolean, and anything else becomes a
 * number. Subclasses supply the inner text.
 */
using System;
using System.Text.RegularExpressions;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Utility
{
  public abstract class LiteralFormulaToken : FormulaTokenBase
  {
    protected abstract string GetInnerToken();

    public LiteralFormulaTokenType LiteralType { get; private set; }

    protected LiteralFormulaToken(LiteralFormulaTokenType literalType)
      : base(FormulaTokenType.Literal)
    {
      LiteralType = literalType;
    }

    public static LiteralFormulaToken Create(LiteralFormulaTokenType literalType, string value)
    {
      switch (literalType)
      {
        case LiteralFormulaTokenType.Number:
          // A null or empty number value gives no token, and bool.Parse throws on a value it
          // cannot read as true or false.
          return !string.IsNullOrEmpty(value) ? new LiteralFormulaToken_number(value) : null;
        case LiteralFormulaTokenType.Boolean:
          return new LiteralFormulaToken_bool(bool.Parse(value));
        case LiteralFormulaTokenType.Text:
          return new LiteralFormulaToken_text(value ?? string.Empty);
      }
      return null;
    }

    public static LiteralFormulaToken Create(LiteralFormulaTokenType literalType, bool boolValue)
    {
      return new LiteralFormulaToken_bool(boolValue);
    }

    public static LiteralFormulaToken Parse(string tokenString)
    {
      // The text form allows no double quote inside the value, and it is tried first so that
      // [@"true"] stays text.
      Match match_text = Regex.Match(tokenString, @"^\[@""(?'VALUE'[^""]*)""\]$", RegexOptions.ExplicitCapture);
      if (match_text.Success)
        return new LiteralFormulaToken_text(match_text.Groups["VALUE"].Value);

      Match match_non_text = Regex.Match(tokenString, @"^\[@(?'VALUE'[^]]*)\]$", RegexOptions.ExplicitCapture);
      if (match_non_text.Success)
      {
        string val = match_non_text.Groups["VALUE"].Value;
        bool bool_val;
        if (Boolean.TryParse(val, out bool_val))
          return new LiteralFormulaToken_bool(bool_val);

        // Any other bracket content, even an empty one, becomes a number token that holds the
        // captured string as is.
        return new LiteralFormulaToken_number(val);
      }
      return null;
    }

    public static bool IsLiteralToken(string tokenString)
    {
      return Regex.IsMatch(tokenString, @"^\[@[^]]*\]$");
    }

    public override string GetFormulaText() { return string.Format("[@{0}]", GetInnerToken()); }
  }
}
