/*
 * Defines formula functions that build lists through CreateListLib, CreateListSQL and
 * RuntimeCat_CreateListLib, adding a leading condition argument, a leading runtime category id, or
 * both. The added arguments are stripped off before the rest reach the base evaluation. The
 * CreateListLibIF and RuntimeCat SQL classes override CacheKey to return their base class's Name.
 * After a successful evaluation, the RuntimeCat SQL functions use the returned string as a cache
 * key. They then copy that entry's value into the runtime category's cache, found by the id in
 * args[0].
 */
using System.Linq;
using Renlerio.Common;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.Common.RuntimeExtensibility.Plugin;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
  /// <summary>
  /// Same arguments and evaluation as RuntimeCat_CreateListLib; only the function name differs, as
  /// in the other name-only subclasses below.
  /// </summary>
  internal class RuntimeCat_CreateListLibUser : RuntimeCat_CreateListLib
  {
    public RuntimeCat_CreateListLibUser(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name { get { return "RuntimeCat_CreateListLibUser"; } }
  }

  internal class RuntimeCat_CreateListLibUserIF : RuntimeCat_CreateListLibIF
  {
    public RuntimeCat_CreateListLibUserIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name { get { return "RuntimeCat_CreateListLibUserIF"; } }
  }

  internal class RuntimeCat_CreateListLibGlobal :  RuntimeCat_CreateListLib
  {
    public RuntimeCat_CreateListLibGlobal(ICustomFunctionCache cache) : base(cache)
    {
    }
    
    public override string Name { get { return "RuntimeCat_CreateListLibGlobal"; } }
  }

  internal class RuntimeCat_CreateListLibGlobalIF : RuntimeCat_CreateListLibIF
  {
    public RuntimeCat_CreateListLibGlobalIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name { get { return "RuntimeCat_CreateListLibGlobalIF"; } }
  }

  internal class CreateListLibIF : CreateListLib
  {
    public const string FunctionName = "CreateListLibIF";

    public CreateListLibIF(ICustomFunctionCache cache)
            : base(cache)
    {
    }

    public override string Name { get { return FunctionName; } }
    /// <summary>
    /// One extra argument: the condition, read from args[0].
    /// </summary>
    public override int MinArgs { get { return base.MinArgs + 1; } }
    public override int MaxArgs { get { return base.MaxArgs + 1; } }
    /// <summary>
    /// Uses base.Name rather than Name, so CreateListLibIF and its User/Global subclasses all
    /// report CreateListLib's name as their cache key.
    /// </summary>
    public override string CacheKey { get { return base.Name; } }

    public override object Evaluate(object[] args)
    {
      // The state is built on both branches because the false branch needs its CacheKey.
      var state = new EvaluateState(this, args.Skip(1).ToArray(), false);
      // When the condition is false, no query runs. An error object built from null is saved under
      // the state's key plus ":DEFAULT", which keeps it apart from the real result's entry, and
      // that call's result is returned.
      var result = MiscUtil.SafeConvertToBool(args[0])
        ? EvaluateImpl(state, BuildRuntimeListObjectToCache, BuildErrorObjectToCache).Item1
        : SaveToCache(this, state.CacheKey + ":DEFAULT", BuildErrorObjectToCache(null));

      return result;
    }
  }

  internal class CreateListLibUserIF : CreateListLibIF
  {
    public CreateListLibUserIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name { get { return "CreateListLibUserIF"; } }
  }

  internal class CreateListLibGlobalIF : CreateListLibIF
  {
    public CreateListLibGlobalIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name { get { return "CreateListLibGlobalIF"; } }
  }

  internal class RuntimeCat_CreateListSQL : CreateListSQL
  {
    public const string FunctionName = "RuntimeCat_CreateListSQL";

    public RuntimeCat_CreateListSQL(ICustomFunctionCache cache)
            : base(cache)
    {
    }

    public override string Name { get { return FunctionName; } }
    /// <summary>
    /// One extra leading argument, the runtime category id in args[0]; the remaining arguments go
    /// to CreateListSQL.
    /// </summary>
    public override int MinArgs { get { return base.MinArgs + 1; } }
    public override int MaxArgs { get { return base.MaxArgs + 1; } }
    public override string CacheKey { get { return base.Name; } }

    public override object Evaluate(object[] args)
    {
      EvaluateState state = new EvaluateState(this, args.Skip(1).ToArray(), false);
      (string result, bool success) = EvaluateImpl(state, BuildRuntimeCatObjectToCache, BuildErrorObjectToCache);

      // Only a successful evaluation touches the category's cache; on failure it keeps what it
      // held.
      if (success)
      {
        updateRuntimeCatCache(args[0].ToString(), result);
      }

      return result;
    }

    /// <summary>
    /// key is the string the evaluation returned. The copy happens only when the category cache
    /// exists, holds another key, and a value is found under key. Example: a category holding K1
    /// with a new result of K2 gets K2's cached value; if it already holds K2, or K2 is not cached,
    /// it stays as it is.
    /// </summary>
    private void updateRuntimeCatCache(string catId, string key)
    {
      var catCache = CustomFunctionUtil.GetRuntimeCategoryCache(this, catId);
      if (catCache != null)
      {
        if (key != catCache.Key)
        {
          if (TryGetFromCache2(this, key, out object cacheValue))
          {
            catCache.SetValue(key, cacheValue);
          }
        }
      }
    }
  }

  internal class RuntimeCat_CreateListSQLIF : CreateListSQL
  {
    public const string FunctionName = "RuntimeCat_CreateListSQLIF";

    public RuntimeCat_CreateListSQLIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name { get { return FunctionName; } }
    /// <summary>
    /// Two leading arguments: args[0] is the category id and args[1] is the condition.
    /// </summary>
    public override int MinArgs { get { return base.MinArgs + 2; } }
    public override int MaxArgs { get { return base.MaxArgs + 2; } }
    public override string CacheKey { get { return base.Name; } }

    public override object Evaluate(object[] args)
    {
      string result;
      bool success;

      var condition = MiscUtil.SafeConvertToBool(args[1]);
      if (condition)
      {
        EvaluateState state = new EvaluateState(this, args.Skip(2).ToArray(), false);
        (result, success) = EvaluateImpl(state, BuildRuntimeCatObjectToCache, BuildErrorObjectToCache);
      }
      else
      {
        // When the condition is false, an error object built from null is saved under "DEFAULT"
        // and counted as success. This lets updateRuntimeCatCache point the category at that
        // entry.
        result = SaveToCache(this, "DEFAULT", BuildErrorObjectToCache(null));
        success = true;
      }

      if (success)
      {
        updateRuntimeCatCache(args[0].ToString(), result);
      }

      return result;
    }
    /// <summary>
    /// This class derives from CreateListSQL, not RuntimeCat_CreateListSQL, so it carries its own
    /// copy of the same key comparison and copy.
    /// </summary>
    private void updateRuntimeCatCache(string catId, string key)
    {
      var catCache = CustomFunctionUtil.GetRuntimeCategoryCache(this, catId);
      if (catCache != null)
      {
        if (key != catCache.Key)
        {
          if (TryGetFromCache2(this, key, out object cacheValue))
          {
            catCache.SetValue(key, cacheValue);
          }
        }
      }
    }
  }

  /// <summary>
  /// Name-only subclass; CacheKey still returns CreateListSQL's Name.
  /// </summary>
  internal class RuntimeCat_CreateListSQLUser : RuntimeCat_CreateListSQL
  {
    public RuntimeCat_CreateListSQLUser(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name { get { return "RuntimeCat_CreateListSQLUser"; } }
  }

  internal class RuntimeCat_CreateListSQLUserIF : RuntimeCat_CreateListSQLIF
  {
    public RuntimeCat_CreateListSQLUserIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name { get { return "RuntimeCat_CreateListSQLUserIF"; } }
  }

  internal class RuntimeCat_CreateListSQLGlobal : RuntimeCat_CreateListSQL
  {
    public RuntimeCat_CreateListSQLGlobal(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name { get { return "RuntimeCat_CreateListSQLGlobal"; } }
  }

  internal class RuntimeCat_CreateListSQLGlobalIF : RuntimeCat_CreateListSQLIF
  {
    public RuntimeCat_CreateListSQLGlobalIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name { get { return "RuntimeCat_CreateListSQLGlobalIF"; } }
  }
}
