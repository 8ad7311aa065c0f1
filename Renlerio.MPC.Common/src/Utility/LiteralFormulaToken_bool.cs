/*
 * Boolean literal token: formula, display and property-sheet text all use bool.ToString, which
 * gives True or False, and Parse reads these back regardless of letter case. SQL text is 1 or 0.
 */
#region Usings


using System.Diagnostics;
using Renlerio.Core.Utility;

#endregion

namespace Renlerio.MPC.Common.Utility
{
  [DebuggerDisplay("{GetDisplayText()}")]
  public sealed class LiteralFormulaToken_bool : LiteralFormulaToken
  {
    public bool Value { get; set; }

    public LiteralFormulaToken_bool(bool value) : base(LiteralFormulaTokenType.Boolean) { Value = value; }

    protected override string GetInnerToken() { return Value.ToString(); }

    public override string GetDisplayText() { return Value.ToString(); }

    public override string GetPropSheetText() { return Value.ToString(); }

    public override string GetSqlText() { return Value ? "1" : "0"; }
  }
}
