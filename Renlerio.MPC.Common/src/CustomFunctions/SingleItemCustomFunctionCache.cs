/*
 * Defines the cache contract used by custom functions, and a cache that holds a single key and
 * value. Only Contains checks the key. TryGetValue always succeeds with the stored value, which is
 * null before any SetValue or after Clear, and Remove clears whatever key is passed.
 */
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.Common;
using Renlerio.MPC.Common.CalcEngine;

namespace Renlerio.MPC.Common.CustomFunctions
{
  public abstract class CustomFunctionCacheBase : ICustomFunctionCache
  {
    public abstract bool TryGetValue(string cacheKey, out object value);
    public abstract void SetValue(string cacheKey, object value);
    public abstract bool Contains(string cacheKey);
    internal abstract void Clear();
    internal abstract bool Remove(string cacheKey);
  }

  public sealed class SingleItemCustomFunctionCache : CustomFunctionCacheBase
  {
    public string Key { get; private set; }
    private object _object;

    public override bool TryGetValue(string cacheKey, out object value)
    {
      value = _object;
      return true;
    }

    public override void SetValue(string cacheKey, object value)
    {
      Spew.WriteLine(() => $"cc  SingleItemCustomFunctionCache.SetValue - cacheKey: {Diag.StringInfo(cacheKey)}, value: {Diag.ObjectInfo(value)}");
      // Each call replaces both key and value, so a second key evicts the first.
      Key = cacheKey;
      _object = value;
    }

    public override bool Contains(string cacheKey)
    {
      return cacheKey.AreEqual(Key);
    }

    internal override void Clear()
    {
      Key = null;
      _object = null;
    }

    internal override bool Remove(string cacheKey)
    {
      Clear();
      return true;
    }
  }
}
