/*
 * Declares IF variants of the SQL query and list functions. CreateListSQLIF takes a leading
 * condition. When it is false, the function caches an error object under the DEFAULT key; when it
 * is true, the remaining arguments are evaluated as CreateListSQL would. The User and Global
 * classes only rename the function.
 */
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal class QuerySQLUserIF : QuerySQLIF
  {
    public QuerySQLUserIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name => "QuerySQLUserIF";
  }

  internal class QuerySQLGlobalIF : QuerySQLIF
  {
    public QuerySQLGlobalIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name => "QuerySQLGlobalIF";
  }

  internal class CreateListSQLIF : CreateListSQL
  {
    public const string FunctionName = "CreateListSQLIF";

    public CreateListSQLIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name => FunctionName;
    /// <summary>
    /// The extra argument is the condition, so each bound grows by one.
    /// </summary>
    public override int MinArgs => base.MinArgs + 1;
    public override int MaxArgs => base.MaxArgs + 1;
    /// <summary>
    /// base.Name binds to CreateListSQL's name, not FunctionName. The User and Global subclasses
    /// inherit this, so all three share one cache key.
    /// </summary>
    public override string CacheKey => base.Name;

    public override object Evaluate(object[] args)
    {
      string result;
      Spew.WriteLine(() => $"cc> CreateListSQLIF.Evaluate - args ({args.Length}): {string.Join(", ", args)}");
      // SafeConvertToBool picks the branch; CREATELISTSQLIF(FALSE, ...) never builds a query
      // state.
      var condition = MiscUtil.SafeConvertToBool(args[0]);
      if (!condition)
      {
        Spew.WriteLine(() => "cc  CreateListSQLIF.Evaluate - condition==false");
        result = SaveToCache(this, "DEFAULT", BuildErrorObjectToCache(null));
      }
      else
      {
        Spew.WriteLine(() => "cc  CreateListSQLIF.Evaluate - condition==true");
        var state = new EvaluateState(this, args.Skip(1).ToArray(), false);
        // An empty SQL text returns the error object directly, skipping both the cache and the
        // closing trace.
        if (string.IsNullOrEmpty(state.Sql)) return BuildErrorObjectToCache(null);
        result = EvaluateImpl(state, BuildRuntimeListObjectToCache, BuildErrorObjectToCache).Item1;
      }
      Spew.WriteLine(() => $"cc< CreateListSQLIF.Evaluate - returning: {Diag.ObjectInfo(result)}");

      return result;
    }
  }

  internal class CreateListSQLUserIF : CreateListSQLIF
  {
    public CreateListSQLUserIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name => "CreateListSQLUserIF";
  }

  internal class CreateListSQLGlobalIF : CreateListSQLIF
  {
    public CreateListSQLGlobalIF(ICustomFunctionCache cache) : base(cache)
    {
    }

    public override string Name => "CreateListSQLGlobalIF";
  }
}
