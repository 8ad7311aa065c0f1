/*
 * Text literal token: formula, display and property-sheet text wrap the value in double quotes.
 * SQL text uses single quotes and doubles each embedded one, so it's becomes 'it''s'.
 */
#region Usings


using System.Diagnostics;
using Renlerio.Core.Utility;

#endregion

namespace Renlerio.MPC.Common.Utility
{
  [DebuggerDisplay("{GetDisplayText()}")]
  public sealed class LiteralFormulaToken_text : LiteralFormulaToken
  {
    public string Value { get; set; }

    public LiteralFormulaToken_text(string value) : base(LiteralFormulaTokenType.Text) { Value = value; }

    protected override string GetInnerToken() { return string.Format(@"""{0}""", Value); }

    public override string GetDisplayText() { return string.Format(@"""{0}""", Value); }

    public override string GetPropSheetText() { return string.Format(@"""{0}""", Value); }

    public override string GetSqlText() { return string.Format("'{0}'", Value.Replace("'", "''")); }
  }
}
