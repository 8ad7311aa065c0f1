/*
 * Runs a query backed by a method in a loaded assembly and caches its result for later cells.
 * EvaluateState decodes the positional formula arguments into the method name, typed parameters,
 * output names, headers and a cache key built from all of these. EvaluateImpl returns early for a
 * disabled connection, a cache hit or an unresolved assembly. Otherwise it invokes the method
 * through the execution context and stores whatever the subclass's fnGetObjectForCache builds. The
 * string it returns is the cache key text, not the data.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.RuntimeExtensibility;
using Renlerio.MPC.Common.RuntimeExtensibility.Plugin;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Linq;
using System.Xml.Linq;

namespace Renlerio.MPC.Common.CustomFunctions
{
  public abstract class LibDynamicQueryBase : DynamicQueryBase
  {
    protected abstract bool SingleResult { get; }

    protected LibDynamicQueryBase (ICustomFunctionCache cache) : base(cache)
    {

    }

    protected (string result, bool isActive) EvaluateImpl (EvaluateState state, Func<MethodResult, EvaluateState, IDynamicQueryCacheItem> fnGetObjectForCache, Func<object, IDynamicQueryCacheItem> fnGetErrorObjectForCache, ICustomFunctionCache cache = null)
    {

      // A disabled state carries an empty Result and unset fields, so nothing below may run for
      // it.
      if (state.IsDisabled)
      {
        return (state.Result, false);
      }

      // A hit returns the same key text and true without running the method again.
      if (CacheContains(this, state.CacheKey, cache))
      {
        CustomFunctionHelper.TryLogMessage(this, () => $"Cache hit\r\nQuery: {state.QueryName}\r\nCache Key: {state.CacheKey}");
        return (state.Result, true);
      }

      // An empty AssemblyId from ResolveAssemblyId is logged as unresolved and returned as a
      // failure, before any timer starts.
      if (state.AssemblyId.IsEmpty())
      {
        CustomFunctionHelper.TryLogError(this, () => $"Unable to resolve the assembly with an ID '{state.AssemblyId}'; Assembly could not be loaded.");
        return (state.Result, false);
      }

      var cusFuncTimer = CustomFunctionHelper.GetTimer(this);
      try
      {
        if (string.IsNullOrEmpty(state.Method) || string.IsNullOrEmpty(state.Type))
          throw new ArgumentException($"Unable to invoke query '{state.QueryName}';  the method and/or return type are invalid.");
        MethodResult res = state.ExecutionContext.ExecuteMethod(state.AssemblyId, state.Type, state.Method, state.MethodParams, state.Outputs, SingleResult);
        IDynamicQueryCacheItem item = fnGetObjectForCache(res, state);
        SaveToCache(this, state.CacheKey, item, cache);
        // A reported ErrorMessage does not change the outcome: the item is already cached and the
        // call still returns true.
        if (!string.IsNullOrEmpty(res.ErrorMessage))
          CustomFunctionHelper.TryLogError(this, new Exception(res.ErrorMessage));

        return (state.Result, true);
      }
      catch (Exception er)
      {
        CustomFunctionHelper.TryLogError(this, er);

        // With default and error parameters, the failure is cached as the error item, so later
        // evaluations hit it. Without them, the caller gets "ERROR: " plus the key and false, and
        // nothing is cached.
        if (state.HasDefaultAndErrorValueParams)
        {
          SaveToCache(this, state.CacheKey, fnGetErrorObjectForCache(state.ErrorValue), cache);
          return (state.Result, true);
        }

        return ("ERROR: " + state.Result, false);
      }
      finally
      {
        // Runs on every path after GetTimer, so timing or argument logging happens even on
        // failure.
        cusFuncTimer.Dispose();
      }
    }

    protected class EvaluateState
    {
      public readonly bool IsDisabled;
      public readonly int Row;
      public readonly string QueryName;
      public readonly string MetadataXml;
      public readonly object[] Args;
      public readonly Guid AssemblyId;
      public readonly string Type;
      public readonly string Method;
      public readonly string[] Outputs;
      public readonly string[] Headers;
      public readonly string CacheKey;
      /// <summary>
      /// Holds the key text from GetActualCacheKey, or an empty string when the state is disabled.
      /// </summary>
      public readonly string Result;
      public readonly bool HasDefaultAndErrorValueParams;
      public readonly object DefaultValue;
      public readonly object ErrorValue;

      /// <summary>
      /// Positional layout: row, query name, connection Guid, type, method, parameter count, and
      /// then type/value pairs. The response XML comes last, followed by the default and error
      /// values when they are present. Without dbCheck the saved connection is not looked up, so
      /// a missing or disabled connection does not disable the query.
      /// </summary>
      public EvaluateState (LibDynamicQueryBase fn, object[] args, bool hasDefaultAndErrorValueParams = false, bool dbCheck = true)
      {
        // args[2] must be Guid text, since new Guid throws on anything else, and this happens
        // before the connection check.
        int row = Convert.ToInt32(args[0]);
        var queryName = (string)args[1];
        var cnId = new Guid((string)args[2]);

        SavedConnection c;
        // TryGetConnection is reached through the internal interface; a missing or disabled
        // connection leaves every field but IsDisabled, QueryName and Result at its default.
        if (dbCheck && (!((ICustomFunctionInternals)fn).TryGetConnection(cnId, out c) || c.IsDisabled))
        {
          IsDisabled = true;
          QueryName = queryName;
          Result = string.Empty;
        }
        else
        {
          var assemblyResource = (string)args[3];
          var method = (string)args[4];
          var numParams = Convert.ToInt32(args[5]);
          object defaultValue;
          object errorValue;
          string response;
          if (hasDefaultAndErrorValueParams)
          {
            // Example: with 2 parameters plus default and error values, args[6] to args[9] hold
            // the type/value pairs, args[10] the response XML, args[11] the default and args[12]
            // the error value, 13 arguments in all.
            response = (string)args[args.Length - 3];
            defaultValue = args[args.Length - 2];    // The value to return if the query yields no rows
            errorValue = args[args.Length - 1];      // The value to return if an error occurs
          }
          else
          {
            response = (string)args[args.Length - 1]; // The response XML is the last argument
            defaultValue = string.Empty;
            errorValue = string.Empty;
          }

          response = string.IsNullOrEmpty(response) ? null : XmlCommon.XmlDecode(response);

          var paramTypeNames = new string[numParams];
          var paramValues = new object[numParams];
          for (var i = 0; i < numParams; i++)
          {
            // Decode the type
            var typeName = (string)args[6 + (i * 2)];
            // Keeps the text after the first ':'. For example, "p1:System.Int32" gives
            // "System.Int32"; a name without ':' is kept whole, since IndexOf gives -1.
            paramTypeNames[i] = typeName.Substring(typeName.IndexOf(':') + 1);
            // Get the value as the appropriate underlying type
            paramValues[i] = args[7 + (i * 2)] ?? (paramTypeNames[i].AreEqual("System.String") ? string.Empty : (object)0);
          }
          var methodParams = new InvokerMethodParams(paramTypeNames, paramValues);

          // Each child element of the response supplies an output name from its name attribute;
          // with no response, the only output is "(result)".
          var outputs = string.IsNullOrEmpty(response)
            ? new[] { "(result)" }
            : XElement.Parse(response).Elements().Select(e => e.Attribute("name")?.Value).ToArray();
          string[] headers;
          if (string.IsNullOrEmpty(response))
          {
            headers = new[] { "Result" };
          }
          else
          {
            // headers is index-aligned with outputs, because both walk the same child elements in
            // order.
            headers = new string[outputs.Length];
            int i = 0;
            foreach (var el in XElement.Parse(response).Elements())
            {
              var nameAttr = el.Attribute("name")?.Value;
              var dispName = el.Attribute("displayName");
              if (dispName == null)
              {
                // displayName wins when present; otherwise "(result)" maps to "Result".
                if ("(result)" == nameAttr)
                {
                  headers[i] = "Result";
                }
                else
                {
                  // Default header values are the same as the name, without the leading '@' char
                  headers[i] = nameAttr?.Substring(1);
                }
              }
              else
              {
                headers[i] = dispName.Value;
              }
              i += 1;
            }
          }
          // The execution context is looked up by the engine's series, and the connection Guid is
          // what resolves to the assembly.
          var executionContext = MasterCache.GetAssemblyContext(fn.Fps.Engine.Series);

          var assemblyId = executionContext.ResolveAssemblyId(cnId);
          // Everything that can change the output goes into the key: function name, connection,
          // type, method, default and error values, each parameter's type and value, and each
          // output with its header. So two cells that differ only in one parameter value get
          // separate entries.
          string qkey = generateCacheKey(fn, cnId , assemblyResource, method, defaultValue, errorValue, key =>
          {
            for (var i = 0; i < numParams; i++)
            {
              key.Append(paramTypeNames[i]);
              key.Append(paramValues[i]);
            }
            for (var i = 0; i < outputs.Length; i++)
            {
              key.Append(outputs[i]);
              key.Append(headers[i]);
            }
          }).Key;
          var actualKey = fn.GetActualCacheKey(qkey);

          ExecutionContext = executionContext;
          MethodParams = methodParams;
          Row = row;
          QueryName = queryName;
          Args = args;
          AssemblyId = assemblyId;
          Type = assemblyResource;
          Method = method;
          MetadataXml = getMetadataXml(fn, queryName);
          Outputs = outputs;
          Headers = headers;
          CacheKey = qkey;
          HasDefaultAndErrorValueParams = hasDefaultAndErrorValueParams;
          DefaultValue = defaultValue;
          ErrorValue = errorValue;
          Result = actualKey;
        }
      }

      private QueryCacheKey generateCacheKey (LibDynamicQueryBase fn, Guid cnId, string type, string method, object defaultValue, object errorValue, Action<QueryCacheKey> fnEnumParams)
      {
        // 2677 is larger than max size of objects in the cache plus the size of the key in the UserState cache.
        // This prevents cache object copies.
        var key = new QueryCacheKey(2677);

        key.Append(fn.Name);
        key.Append(cnId);
        key.Append(type);
        key.Append(method);
        key.Append(defaultValue);
        key.Append(errorValue);

        fnEnumParams.Invoke(key);

        return key;
      }

      private string getMetadataXml (ICustomFunctionInternals fn, string queryName)
      {
        // Only the immediate base class name is checked, so a type two levels below CreateListLib
        // or QueryLib gets no metadata. For example, query "Parts" under a direct CreateListLib
        // subclass looks up "RuntimeListFormula_Parts".
        string baseName = fn?.GetType().BaseType?.Name;
        string dynQueryName;
        if (baseName == "CreateListLib")
          dynQueryName = "RuntimeListFormula_" + queryName;
        else if (baseName == "QueryLib")
          dynQueryName = "QueryFormula_" + queryName;
        else
          return null;
        return fn.GetDynamicQueryMetadata(dynQueryName);
      }

      public DotNetAssemblyWebExecutionContext ExecutionContext { get; }
      public InvokerMethodParams MethodParams { get; }
    }
  }
}
