/*
 * Returns the text of one capture group from the first regex match in the input, or an empty
 * string when nothing matches; a bad pattern or a failing match gives #N/A.
 */
using Renlerio.Common.Utility;
using FarPoint.CalcEngine;
using System;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal class RegexExtract : CustomFunctionBase
  {
    public override int MinArgs { get { return 2; } }

    public override int MaxArgs { get { return 4; } }

    public override string Name
    {
      get
      {
        return "RegexExtract";
      }
    }

    #region Custom Overrides

    public override object Evaluate (object[] args)
    {
      int argsMaxIndex = args.GetUpperBound(0);

      string input = (args[0] ?? string.Empty).ToString();
      string pattern = (args[1] ?? string.Empty).ToString();
      // Option letters are read by RegexMatch.ParseRegexOptions; for example, "IM" gives
      // IgnoreCase and Multiline.
      RegexOptions options = (argsMaxIndex < 2) ? RegexOptions.None : RegexMatch.ParseRegexOptions(args[2].ToString());
      
      Regex re;
      try
      {
        re = new Regex(pattern, options);
      }
      catch (Exception er)
      {
        Log.WriteException(er, $"Error in RegexExtract pattern:\r\nInput: {input}\r\nPattern: {pattern}\r\nOptions: {options}");
        return CalcError.NotAvailable;
      }

      // Note: If we don't specify a group, we'll just evaluate the whole pattern (index 0)

      object exGroup = (argsMaxIndex == 3) ? args[3] : null;
      // Numbers pick a group by index and anything else by name. An unknown name gives -1, and an
      // out-of-range group returns an empty Value rather than throwing, so both produce "".
      int groupNumber = (exGroup != null)
          ? ((exGroup is int || exGroup is double)
            ? Convert.ToInt32(exGroup)
            : re.GroupNumberFromName(exGroup.ToString()))
          : 0;

      // Errors from an invalid pattern happen while constructing the Regex above, and are turned
      // into CalcError.NotAvailable there.
      try
      {
        Match m = re.Match(input);
        // A match in which the chosen group did not take part also yields an empty string.
        return m.Success ? m.Groups[groupNumber].Value : string.Empty;
      }
      catch (Exception er)
      {
        Log.WriteException(er, $"Error in RegexExtract evaluation:\r\nInput: {input}\r\nPattern: {pattern}\r\nOptions: {options} \r\nGroup number: {groupNumber}");
        return CalcError.NotAvailable;
      }
    }

    #endregion
  }
}
