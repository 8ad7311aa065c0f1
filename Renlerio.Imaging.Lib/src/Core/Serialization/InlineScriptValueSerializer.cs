/*
 * Writes an InlineScript as its Source wrapped in braces, and reads text back by removing the
 * outer braces.
 */
using Renlerio.Imaging.Lib.Scripting;

namespace Renlerio.Imaging.Lib.Core.Serialization
{
  public class InlineScriptValueSerializer : ValueSerializer
  {
    public override bool CanConvertToString(object value)
    {
      return value is InlineScript;
    }

    public override bool CanConvertFromString(string value)
    {
      // Text is accepted only if it has at least two characters, starts with '{' and ends with
      // '}', and its second character is not '}'. For example, "{a+b}" passes, while "{}" and
      // "{}x}" fail.
      if (value == null ||
          value.Length < 2 ||
          value[0] != '{' ||
          value[1] == '}' ||
          value[value.Length - 1] != '}')
      {
        return false;
      }

      return true;
    }

    public override string ConvertToString(object value)
    {
      return "{" + ((InlineScript)value).Source + "}";
    }

    public override object ConvertFromString(string value)
    {
      // For "{a+b}", the length is 5, so Substring(1, 3) gives the Source "a+b".
      return new InlineScript(value.Substring(1, value.Length - 2));
    }
  }
}
