/*
 * Implements QueryLib and its named variants, which run a library query through
 * LibDynamicQueryBase and cache one result per call. Evaluate hands EvaluateImpl two builders: one
 * turns a plain value into a cache item, the other turns a query's MethodResult into one. The
 * User, Global and IF subclasses only change the function name, while the Volatile ones force a
 * volatile cache.
 */
using System;
using Renlerio.MPC.Common.RuntimeExtensibility.Plugin;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal class QueryLib : LibDynamicQueryBase
  {
    private readonly IDynamicQuerySettings _settings;

    public QueryLib(ICustomFunctionCache cache) : base(cache)
    {
    }

    public QueryLib(ICustomFunctionCache cache, IDynamicQuerySettings settings) : base(cache)
    {
      _settings = settings;
    }

    public override string Name
    {
      get
      {
        return "QueryLib";
      }
    }

    public override int MinArgs
    {
      get
      {
        return 9;
      }
    }

    public override int MaxArgs
    {
      get
      {
        return 70;
      }
    }

    protected override bool SingleResult
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Only the two-argument constructor sets _settings. Instances built with just a cache,
    /// including QueryLibUser and QueryLibGlobal, therefore report a non-volatile cache.
    /// </summary>
    public override bool HasVolatileCache => _settings != null && _settings.IsVolatileCache;

    public override object Evaluate(object[] args)
    {
      var state = new EvaluateState(this, args, true);
      // The two BuildObjectToCache overloads bind to different delegate parameters by their
      // parameter lists. Only the first element of the returned tuple is used.
      return EvaluateImpl(state, BuildObjectToCache, BuildObjectToCache).Item1;
    }

    protected QueryCacheItemBase BuildObjectToCache(object value)
    {
      // A null value maps to the shared QueryCacheItem_Null.Value; any other value is stored with
      // a null column name.
      var result = value != null
        ? (QueryCacheItemBase)new QueryCacheItem_SingleValue(null, value)
        : QueryCacheItem_Null.Value;
      return result;
    }

    protected QueryCacheItemBase BuildObjectToCache(MethodResult methodResult, EvaluateState state)
    {
      QueryCacheItemBase result;

      // Only row 0 is read, and extra rows are ignored. With outputs ["A","B"], column 0 gets
      // methodResult[0,0] under "A" and column 1 gets methodResult[0,1] under "B".
      if (methodResult.Success)
      {
        var resultCount = methodResult.ResultCount;
        // When no rows come back, the default value is cached instead, so a null default becomes
        // the Null item.
        if (resultCount > 0)
        {
          string[] outputColumns = state.Outputs;
          if (1 == outputColumns.Length)
          {
            result = new QueryCacheItem_SingleValue(outputColumns[0], methodResult[0, 0]);
          }
          else
          {
            var cacheItemBase = new QueryCacheItem_SingleRow(outputColumns.Length);
            for (int i = 0; i < outputColumns.Length; i++)
            {
              cacheItemBase.SetColumnValue(i, outputColumns[i], methodResult[0, i]);
            }
            result = cacheItemBase;
          }
        }
        else
        {
          // return default value; 
          result = BuildObjectToCache(state.DefaultValue);
        }
      }
      else
      {
        // A failed query throws instead of caching, with fixed fallback text when the result
        // carries no message.
        throw new Exception(methodResult.ErrorMessage ?? "The query returned a failure result with no message.");
      }
      return result;
    }
  }

  internal class QueryLibUser : QueryLib
  {
    public QueryLibUser(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name => "QueryLibUser";
  }

  internal class QueryLibGlobal : QueryLib
  {
    public QueryLibGlobal(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name => "QueryLibGlobal";
  }

  internal class QueryLibUserIF : QueryLibIF
  {
    public QueryLibUserIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name => "QueryLibUserIF";
  }

  internal class QueryLibGlobalIF : QueryLibIF
  {
    public QueryLibGlobalIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name => "QueryLibGlobalIF";
  }

  internal class QueryLibVolatile : QueryLib
  {
    public QueryLibVolatile(ICustomFunctionCache cache) : base(cache) {}
    public override string Name
    {
      get { return "QueryLibVolatile"; }
    }

    public override bool HasVolatileCache
    {
      get
      {
        return true;
      }
    }
  }

  internal class QueryLibVolatileIF : QueryLibIF
  {
    public QueryLibVolatileIF(ICustomFunctionCache cache) : base(cache) {}
    public override string Name
    {
      get { return "QueryLibVolatileIF"; }
    }

    public override bool HasVolatileCache
    {
      get
      {
        return true;
      }
    }
  }
}
