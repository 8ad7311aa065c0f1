/*
 * Finds double-quoted string literals in a formula and rewrites each one so that its content is
 * split into pieces of at most 255 characters joined with the & operator. ExtractTextParameters
 * yields each literal with its quotes and its start index. RewriteTextParameters copies the text
 * between literals unchanged and puts TextParameter.RewriteValue in place of each literal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.Utility
{
  public static class FormulaUtil
  {
    /// <summary>
    /// Inspects a formula string and yields the text parameters,
    /// which can be used to rewrite the formula.
    /// </summary>
    public static IEnumerable<TextParameter> ExtractTextParameters(string formulaText)
    {
      if (string.IsNullOrEmpty(formulaText))
        yield break;

      int startPos = 0;
      bool inQuotes = false;

      for (int i = 0; i < formulaText.Length; i++)
      {
        // Quotes pair up strictly in order with no escape handling, so "a""b" yields the two
        // literals "a" and "b".
        if (formulaText[i] == '"')
        {
          if (!inQuotes)
          {
            inQuotes = true;
            startPos = i;
          }
          else
          {
            yield return new TextParameter(formulaText.Substring(startPos, i - startPos + 1), startPos);
            inQuotes = false;
          }
        }
      }

      // An unclosed quote yields a literal that runs from that quote to the end of the text.
      if (inQuotes)
        yield return new TextParameter(formulaText.Substring(startPos), startPos);
    }

    public static string RewriteTextParameters(string formulaText)
    {
      List<TextParameter> parameters = ExtractTextParameters(formulaText).ToList();
      if (!parameters.Any())
        return formulaText;

      int pos = 0;
      var sb = new System.Text.StringBuilder();
      foreach (var param in parameters)
      {
        // Parameters arrive in ascending position and never overlap, so pos only moves forward and
        // the gap before each parameter is copied verbatim.
        if (param.Pos > pos)
        {
          sb.Append(formulaText.Substring(pos, param.Pos - pos));
        }
        pos = param.Pos + param.Length;
        sb.Append(param.RewriteValue());
      }
      if (pos < formulaText.Length)
        sb.Append(formulaText.Substring(pos));
      return sb.ToString();
    }

    [System.Diagnostics.DebuggerDisplay("{Value}, {Pos}")]
    public class TextParameter : IEquatable<TextParameter>
    {
      private const int SegmentLength = 255;
      private readonly string _value;
      private readonly int _pos;

      public TextParameter(string value, int pos)
      {
        _value = value;
        _pos = pos;
      }

      public string Value { get { return _value; } }

      public int Pos { get { return _pos; } }

      public int Length { get { return _value == null ? 0 : _value.Length; } }

      public string CleanValue
      {
        get
        {
          if (_value == null)
            return null;
          int removeFront = _value[0] == '"' ? 1 : 0;
          // Only a closing quote beyond the opening one is stripped: a lone " gives removeFront 1
          // and removeBack 0, so the clean value is empty.
          int removeBack = _value.Length > removeFront && _value[_value.Length - 1] == '"' ? 1 : 0;
          return _value.Substring(removeFront, _value.Length - removeFront - removeBack);
        }
      }

      public string RewriteValue()
      {
        return RewriteValue(this);
      }

      public static string RewriteValue(TextParameter src)
      {
        if (src == null || src.Value == null)
          return null;

        string textValue = src.CleanValue;

        var sb = new System.Text.StringBuilder(SegmentLength + 1);
        sb.Append('"');
        int i = 0;
        // Example: 600 characters of content give pieces of 255, 255 and 90, written as "<255>" &
        // "<255>" & "<90>". Empty content leaves just "", and a value without a closing quote
        // comes back closed.
        while (i < textValue.Length)
        {
          int length = i + SegmentLength > textValue.Length ? textValue.Length - i : SegmentLength;
          sb.Append(textValue.Substring(i, length));

          i += SegmentLength;
          if (i < textValue.Length)
            sb.Append("\" & \"");
        }
        sb.Append('"');
        return sb.ToString();
      }

      public bool Equals(TextParameter obj)
      {
        if (obj == null)
          return false;
        // Equality needs both the same text and the same start index, so identical literals at
        // different places are different parameters.
        return _value == obj.Value && _pos == obj.Pos;
      }

      public override bool Equals(object obj)
      {
        if (obj == null)
          return false;
        return this.Equals(obj as TextParameter);
      }

      public override int GetHashCode()
      {
        return _value.GetHashCode() ^ _pos.GetHashCode();
      }
    }

  }
}
