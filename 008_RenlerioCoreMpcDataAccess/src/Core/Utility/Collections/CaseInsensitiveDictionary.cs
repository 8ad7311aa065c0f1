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
  }
}
