using System;
using System.Collections.Generic;


namespace Renlerio.Core.Utility.Collections
{
  /// <summary>
  /// Keys match ignoring case, using invariant-culture rules.
  /// </summary>
  public class CaseInsensitiveDictionary<V>
    : Dictionary<string, V>
  {
    public CaseInsensitiveDictionary()
      : base(StringComparer.InvariantCultureIgnoreCase)
    { }

    public CaseInsensitiveDictionary(int capacity)
      : base(capacity, StringComparer.InvariantCultureIgnoreCase)
    { }

    public CaseInsensitiveDictionary(IDictionary<string, V> dictionary)
      : base(dictionary, StringComparer.InvariantCultureIgnoreCase)
    { }

    /// <summary>
    /// The deserialized comparer is used, not the one set in the other constructors.
    /// </summary>
    protected CaseInsensitiveDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      : base(info, context)
    { }

    /// <summary>
    /// One line per entry, "key: value", each starting with a line break and the prefix; a value
    /// that is a list of strings is written as its items joined by ", ".
    /// </summary>
    public string ToDebugString(string linePrefix = "")
    {
      var sb = new System.Text.StringBuilder();
      sb.AppendFormat("({0} entries)", Count);
      foreach (var entry in this)
      {
        var value = entry.Value is IEnumerable<string> items ? string.Join(", ", items) : entry.Value?.ToString() ?? "(null)";
        sb.Append("\r\n").Append(linePrefix).Append(entry.Key).Append(": ").Append(value);
      }
      return sb.ToString();
    }
  }
}
