/*
 * A thread-safe dictionary whose string keys compare case-insensitively under the invariant
 * culture, so "Key" and "KEY" are the same entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;


namespace Renlerio.Core.Utility.Collections
{
  public class ConcurrentCaseInsensitiveDictionary<V>
    : ConcurrentDictionary<string, V>
  {
    public ConcurrentCaseInsensitiveDictionary()
      : base(StringComparer.InvariantCultureIgnoreCase)
    { }

    public ConcurrentCaseInsensitiveDictionary(IEnumerable<KeyValuePair<string, V>> collection)
      : base(collection, StringComparer.InvariantCultureIgnoreCase)
    { }

    /// <summary>
    /// Unlike ConcurrentDictionary.TryAdd, a duplicate key overwrites the existing value instead of
    /// failing.
    /// </summary>
    public void Add(string key, V value)
    {
      this[key] = value;
    }
  }
}
