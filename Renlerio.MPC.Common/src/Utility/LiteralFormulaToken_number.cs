/*
 * Number literal token that holds its value as a string and passes it through unchanged as the
 * inner formula text, display text, property-sheet text and SQL text.
 */
#region Usings


using System.Diagnostics;
using Renlerio.Core.Utility;

#endregion

namespace Renlerio.MPC.Common.Utility
{
  [DebuggerDisplay("{GetDisplayText()}")]
  public sealed class LiteralFormulaToken_number : LiteralFormulaToken
  {
    public string Value { get; set; }

    public LiteralFormulaToken_number(string value) : base(LiteralFormulaTokenType.Number) { Value = value; }

    protected override string GetInnerToken() { return Value; }

    public override string GetDisplayText() { return Value; }

    public override string GetPropSheetText() { return Value; }

    public override string GetSqlText() { return Value; }
  }
}
