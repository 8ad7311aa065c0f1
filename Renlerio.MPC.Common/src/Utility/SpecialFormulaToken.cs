/*
 * Parses special formula tokens of the form [&List:name;View] or [&Lookup:name;Table] into
 * table-name tokens. The type and object words must be spelled exactly, and the name may hold
 * anything but a semicolon.
 */
#region Usings


using System.Text.RegularExpressions;
using Renlerio.Core.Utility;

#endregion

namespace Renlerio.MPC.Common.Utility
{
  public abstract class SpecialFormulaToken : FormulaTokenBase
  {
    public SpecialFormulaTokenType SpecialType { get; private set; }

    protected SpecialFormulaToken(SpecialFormulaTokenType specialType) : base(FormulaTokenType.Special) { SpecialType = specialType; }

    public static SpecialFormulaToken Parse(string tokenString)
    {
      Match match = Regex.Match(tokenString, @"^\[&(?'TYPE'List|Lookup):(?'NAME'[^;]*);(?'OBJECT'View|Table)\]$",
        RegexOptions.ExplicitCapture);
      if (match.Success)
      {
        TableType type = match.Groups["TYPE"].Value.ToEnumValue(TableType.List);
        SpecialFormulaToken_TableName.DatabaseObjectType objectType = match.Groups["OBJECT"].Value.ToEnumValue(SpecialFormulaToken_TableName.DatabaseObjectType.View);
        string name = match.Groups["NAME"].Value;
        return new SpecialFormulaToken_TableName(type, name, objectType);
      }
      return null;
    }

    public static bool IsSpecialToken(string tokenString)
    {
      // This check is looser than Parse, so text such as [&Other:x;View] passes here, yet Parse
      // returns null for it.
      return Regex.IsMatch(tokenString, @"^\[&[^]]*\]$");
    }
  }
}
