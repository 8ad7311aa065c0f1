/*
 * Turns a wildcard filter into a case-insensitive Regex: ? matches one character, * matches one or
 * more, a space matches any whitespace character, and other regex metacharacters match literally.
 */
using System;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.Utility
{
  public static class WildcardFilterHelper
  {
    public static Regex GetFilterRegex(string filterText)
    {
      if (string.IsNullOrEmpty(filterText))
        throw new InvalidOperationException("Unable to create formula filter with null or empty text.");

      filterText = scrubRegexSpecialChars(filterText);

      // A filter wrapped in stars, such as *abc*, loses both stars and then matches anywhere,
      // while abc* becomes ^abc, anchored at the start.
      if (filterText.Length > 2 && filterText.StartsWith("*") && filterText.EndsWith("*"))
      {
        filterText = filterText.Substring(1, filterText.Length - 2);
      }

      if (filterText.EndsWith("*"))
      {
        filterText = "^" + filterText.Substring(0, filterText.Length - 1);
      }

      string pattern;
      if (filterText.StartsWith("*"))
      {
        // A leading star anchors the match at the end: *abc becomes $(?<=.+(abc)), which needs abc
        // at the end with at least one character before it.
        pattern = string.Format("$(?<=.+({0}))", getFilterWildcardReplacement(filterText.Substring(1)));
      }
      else
      {
        pattern = getFilterWildcardReplacement(filterText);
      }

      return new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
    }

    private static string getFilterWildcardReplacement(string filterText)
    {
      return filterText.Replace(" ", "\\s").Replace("?", ".{1}").Replace("*", ".+");
    }

    // These are the special characters that are used in .NET regular expressions. The
    // filterText must have these characters switched to be literal matches.
    private static string scrubRegexSpecialChars(string filterText)
    {
      // Escaping runs before the wildcard replacement, so the .{1}, .+ and \s inserted later stay
      // active. ? and * are left unescaped because they are the wildcards.
      return filterText?.Replace(@"\", @"\\").Replace(".", @"\.").Replace("$", @"\$").Replace("^", @"\^")
        .Replace("{", @"\{").Replace("}", @"\}").Replace("[", @"\[").Replace("]", @"\]")
        .Replace("(", @"\(").Replace(")", @"\)").Replace("|", @"\|").Replace("+", @"\+");
    }
  }
}
