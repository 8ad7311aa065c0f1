/*
 * Formula token for a property reference. When the RegProperty pattern matches, the token is
 * normalised into [CatId.PropId]; otherwise the given text is kept and both ids stay null. The
 * token supports formula and display text only.
 */
#region Usings

using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Renlerio.RegexLib.WebConfig;

#endregion

namespace Renlerio.MPC.Common.Utility
{
  [DebuggerDisplay("{GetDisplayText()}")]
  public sealed class PropertyFormulaToken : FormulaTokenBase
  {
    public string PropertyToken { get; }
    public string CatId { get; }
    public string PropId { get; }

    public PropertyFormulaToken(string propertyToken) : base(FormulaTokenType.Property)
    {
      // PropertyToken must be assigned before tryGetMatch, which matches against it.
      // Whitespace-only input becomes null and is then matched as an empty string.
      PropertyToken = string.IsNullOrWhiteSpace(propertyToken) ? null : propertyToken.Trim();

      // Normalize property token to always display "[CatId.PropId]".
      if (tryGetMatch(out Match match))
      {
        // getGroupValue turns a failed or empty group into null, so a missing part is left empty
        // in the rebuilt token, for example [A.].
        CatId = getGroupValue(match.Groups["CATID"]);
        PropId = getGroupValue(match.Groups["PROPID"]);
        PropertyToken = "[" + CatId + "." + PropId + "]";
      }
      else
      {
        // If it wasn't a property token, we must be dealing with a string token (like [CatId.PropId.FullValue]).
        PropertyToken = propertyToken;
        CatId = null;
        PropId = null;
      }
    }

    public static PropertyFormulaToken Parse(string tokenString)
    {
      return !string.IsNullOrEmpty(tokenString) ? new PropertyFormulaToken(tokenString) : null;
    }

    private static Match getMatch(string text) => (new RegProperty()).Match(text ?? string.Empty);

    private bool tryGetMatch(out Match result)
    {
      result = getMatch(PropertyToken);
      return result.Success;
    }

    /// <summary>
    /// IsValid runs the pattern again on the stored token each time it is read.
    /// </summary>
    public bool IsValid => getMatch(PropertyToken).Success;

    public static bool TextIsPropertyToken(string text)
    {
      return getMatch(text).Success;
    }

    public override string GetFormulaText() => PropertyToken;
    public override string GetDisplayText() => PropertyToken;
    /// <summary>
    /// Both conversions throw NotImplementedException, so property tokens must not reach
    /// property-sheet or SQL conversion.
    /// </summary>
    public override string GetPropSheetText() { throw new NotImplementedException("FormulaTokenBase does not currently support converting property tokens."); }
    public override string GetSqlText() { throw new NotImplementedException("FormulaTokenBase does not currently support converting property tokens."); }

    internal static bool hasGroupValue(Group group) => group.Success && group.Value.Length > 0;
    internal static string getGroupValue(Group group) => hasGroupValue(group) ? group.Value : null;
  }
}
