/*
 * Runs a SQL-backed list query through the inherited EvaluateImpl and turns the rows it reads into
 * a RuntimeListCacheItem for the cache. processResults makes one forward-only pass over the
 * reader. It keeps the first row for each first-column value, compared case-insensitively, and
 * collects the headers, the ordered values and, for multi-column results, the full rows.
 * BuildRuntimeListObjectToCache serializes these into array text with column definitions, while
 * empty SQL or a failed query yields RuntimeListCacheItem.Missing.
 */
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.StateManagement;
using FarPoint.CalcEngine;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal class CreateListSQL : SqlDynamicQueryBase
  {
    public CreateListSQL(ICustomFunctionCache cache) :
      base(cache)
    { }

    public const string FunctionName = "CreateListSQL";
    public override string Name { get { return FunctionName; } }

    public override int MinArgs { get { return 5; } }

    public override int MaxArgs { get { return 65; } }

    public override object Evaluate(object[] args)
    {
      // Null or empty SQL skips the query entirely and returns the Missing item at once.
      var state = new EvaluateState(this, args, false);
      if (string.IsNullOrEmpty(state.Sql))
        return BuildErrorObjectToCache(null);

      // EvaluateImpl calls back into BuildRuntimeListObjectToCache with the open reader on success
      // and into BuildErrorObjectToCache on failure; its second tuple value is not used here.
      var (result, _) = EvaluateImpl(state, BuildRuntimeListObjectToCache, BuildErrorObjectToCache, null);
      return result;
    }

    protected RuntimeListCacheItem BuildErrorObjectToCache(object value)
    {
      // The value is ignored, so every error maps to the same Missing item.
      return RuntimeListCacheItem.Missing;
    }

    protected RuntimeListCacheItem BuildRuntimeListObjectToCache(IDataReader dr, EvaluateState state)
    {
      processResults(dr, out var listHeaders, out var listOrderedValues, out var listMultiFieldData, out var listContents);

      // Build headers and getOutputSettings (column definitions)
      var colDefns = GetColumnDefns(state.Row, listHeaders);
      var strHeaders = JavascriptWriter.GetArray(listHeaders);
      // Three cases: no values and no multi-field rows gives "[]"; a one-column result
      // (listMultiFieldData null) gives a flat array of first-column values; otherwise each kept
      // row goes out whole through GetComplexArray.
      string strContents = listOrderedValues.Length == 0 && (listMultiFieldData == null || listMultiFieldData.Count == 0)
         ? "[]" // if there are no results, send an empty array so the result is "Error 0 End"
        : (listMultiFieldData == null || listMultiFieldData.Count <= 0)
         ? JavascriptWriter.GetArray(listOrderedValues)
         : JavascriptWriter.GetComplexArray(listMultiFieldData);
      return new RuntimeListCacheItem(strContents, strHeaders, colDefns, listContents, listOrderedValues, state.QueryName);
    }

    protected RuntimeListCacheItem BuildRuntimeCatObjectToCache(IDataReader dr, EvaluateState state)
    {
      processResults(dr, out var listHeaders, out var listOrderedValues, out var listMultiFieldData, out var listContents);
      var colDefns = new List<RuntimeListColumnDefn>();
      foreach (var listHeader in listHeaders)
      {
        var md = ColumnMetadata.Extract(state.MetadataXml, listHeader);
        var defn = new RuntimeListColumnDefn(listHeader, null,
          (md?.IsVisualColumn == true), (md?.IsHidden == true), md?.Width);
        colDefns.Add(defn);
      }
      return new RuntimeListCacheItem(null, null, colDefns.ToArray(), listContents, listOrderedValues, state.QueryName);
    }

    // Detect duplicates by the first column value only.
    // Notes: IDataReaders are forward-only.
    private void processResults(IDataReader dr, out string[] listHeaders, out string[] listOrderedValues, out List<string[]> listMultiFieldData, out CaseInsensitiveDictionary<string[]> listContents)
    {
      var list = new List<string>();
      listContents = new CaseInsensitiveDictionary<string[]>();
      listMultiFieldData = null;
      // Headers are read before any Read call, so they are filled even when the query returns no
      // rows.
      listHeaders = new string[dr.FieldCount];

      string firstColumnValue;
      // Always grab the list of headers
      for (int i = 0; i < dr.FieldCount; i++)
        listHeaders[i] = dr.GetName(i);

      // This is a flat list
      if (1 == dr.FieldCount)
      {
        while (dr.Read())
        {
          firstColumnValue = GetSafeString(dr, 0);
          if (TryAddUnique(listContents, new[] { firstColumnValue }))
          {
            list.Add(firstColumnValue);
          }
        }
      }
      else if (dr.FieldCount > 1)
      {
        // Multi-field data (like the shipping address functions) need the first column to be assigned
        listMultiFieldData = new List<string[]>();
        while (dr.Read())
        {
          firstColumnValue = GetSafeString(dr, 0);
          var detectDups = new string[dr.FieldCount];
          // Only the first slot is set before the duplicate check; because the dictionary stores
          // this same array reference, the columns filled in below also appear in listContents.
          detectDups[0] = firstColumnValue;
          if (TryAddUnique(listContents, detectDups))
          {
            list.Add(firstColumnValue);

            // Example: rows ("A","x") then ("a","y") keep only ("A","x"), because "a" matches "A"
            // case-insensitively and is dropped.
            for (int f = 1; f < dr.FieldCount; f++)
              detectDups[f] = GetSafeString(dr, f);
            listMultiFieldData.Add(detectDups);
          }
        }
      }

      // Order follows the reader's row order, with later duplicates removed; a result with no
      // columns gives empty headers and values and a null listMultiFieldData.
      listOrderedValues = list.ToArray();
    }

    internal static bool TryAddUnique(CaseInsensitiveDictionary<string[]> set, string[] values)
    {
      // First value wins: a later array with an equal key is not stored and the set is left
      // unchanged.
      if (set.ContainsKey(values[0]))
        return false;
      set.Add(values[0], values);
      return true;
    }

    /// <summary>
    /// DBNull becomes an empty string, so several NULL first-column values collapse into one ""
    /// entry.
    /// </summary>
    internal static string GetSafeString(IDataReader dr, int index) => dr.IsDBNull(index) ? string.Empty : dr.GetValue(index).ToString();
  }
}
