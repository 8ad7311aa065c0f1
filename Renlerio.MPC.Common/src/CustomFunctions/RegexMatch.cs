/*
 * Tests whether a regex matches the input and returns true or false, with letters in an optional
 * third argument selecting RegexOptions; any exception while matching is logged and returned as
 * #N/A.
 */
using Renlerio.Common.Utility;
using FarPoint.CalcEngine;
using System;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal class RegexMatch : CustomFunctionBase
  {
    public override int MinArgs { get { return 2; } }

    public override int MaxArgs { get { return 3; } }
    public override string Name
    {
      get
      {
        return "RegexMatch";
      }
    }

    #region Custom Overrides

    public override object Evaluate (object[] args)
    {
      int argsMaxIndex = args.GetUpperBound(0);

      string input = (args[0] ?? string.Empty).ToString();
      string pattern = (args[1] ?? string.Empty).ToString();
      RegexOptions options = (argsMaxIndex < 2) ? RegexOptions.None : ParseRegexOptions(args[2].ToString());
      try
      {
        // Invalid patterns and invalid option mixes both throw here. For example, "ES" asks for
        // ECMAScript with Singleline, which Regex rejects, so the result is #N/A.
        return Regex.IsMatch(input, pattern, options);
      }
      catch (Exception er)
      {
        Log.WriteException(er, $"Error in RegexMatch evaluation:\r\nInput: {input}\r\nPattern: {pattern}\r\nOptions: {options} ");
        return CalcError.NotAvailable;
      }
    }

    internal static RegexOptions ParseRegexOptions(string opts)
    {
      RegexOptions result = RegexOptions.None;
      // Letters are ORed in turn, so order and repeats do not matter. Letters are case-sensitive,
      // and any other character, including lowercase "i", adds nothing.
      for(int i=0; i < opts.Length; i++)
      {
        result |= getOption(opts[i]);
      }
      return result;
    }

    private static RegexOptions getOption(char ch)
    {
      switch(ch)
      {
        case 'I':
          return RegexOptions.IgnoreCase;
        case 'S':
          return RegexOptions.Singleline;
        case 'M':
          return RegexOptions.Multiline;
        case 'E':
          return RegexOptions.ECMAScript;
        case 'C':
          return RegexOptions.CultureInvariant;
        case 'R':
          return RegexOptions.RightToLeft;
        default:
          return RegexOptions.None;
      }
    }

    #endregion
  }
}
