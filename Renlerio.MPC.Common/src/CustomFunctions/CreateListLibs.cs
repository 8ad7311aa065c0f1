/*
 * Custom functions that run a library query through LibDynamicQueryBase and cache the rows as a
 * runtime list. Evaluate builds an EvaluateState from the arguments and passes EvaluateImpl two
 * builders: one turns the query result into a RuntimeListCacheItem, and the error builder supplies
 * RuntimeListCacheItem.Missing. The first tuple element EvaluateImpl returns is the cell value.
 * The RuntimeCat variants treat that element as a cache key. The User and Global classes differ
 * only in name. The RuntimeCat variants take an extra leading category id (and, for the IF
 * variant, a condition) and strip these before querying. When the second tuple element is true,
 * they copy the cached item into that category's runtime cache.
 */
using System.Collections.Generic;
using System.Linq;

using Renlerio.Common.Utility;

using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;

using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.RuntimeExtensibility.Plugin;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.StateManagement;

/*
    CreateListLib( listName, libName, content, IDInd, SQLInd, fldValueList1, fldValueList2, ...fldValueList20 )
       [internal]
    
    CreateListLibGlobal( listName, libName, content, IDInd, SQLInd, fldValueList1, fldValueList2, ...fldValueList20 )
       [public]
    
    CreateListLibUser( listName, libName, content, IDInd, SQLInd, fldValueList1, fldValueList2, ...fldValueList20 )
       [exposed to end users in editor]
    
*/
namespace Renlerio.MPC.Common.CustomFunctions
{
    #region CreateListLib class
    internal class CreateListLib : LibDynamicQueryBase
    {
        public const string FunctionName = "CreateListLib";

        public CreateListLib(ICustomFunctionCache cache) : base(cache)
        {
        }

        public override string Name => FunctionName;
        public override int MinArgs => 7;
        public override int MaxArgs => 67;

        protected override bool SingleResult { get { return false; } }

        public override object Evaluate(object[] args)
        {
            var evalState = new EvaluateState(this, args, dbCheck: false);
            var evalCacheResult = EvaluateImpl(evalState, BuildRuntimeListObjectToCache, BuildErrorObjectToCache);

            // The cell receives the first tuple element from EvaluateImpl, not the list itself.
            // The RuntimeCat variants treat this value as the key of the cached item.
            return evalCacheResult.Item1;
        }

        protected RuntimeListCacheItem BuildErrorObjectToCache(object value)
        {
            // The value is ignored: every call returns the same shared Missing item.
            return RuntimeListCacheItem.Missing;
        }

        protected RuntimeListCacheItem BuildRuntimeListObjectToCache(MethodResult methodResult, EvaluateState state)
        {
            processResults(methodResult, state, out string[] listOrderedValues, out List<string[]> listMultiFieldData, out CaseInsensitiveDictionary<string[]> listContents);

            RuntimeListColumnDefn[] columnDefns = this.GetColumnDefns(state.Row, state.Outputs);
            var header = JavascriptWriter.GetArray(state.Headers);
            // Content is "[]" when no rows were kept. With several outputs and at least one row,
            // it is an array of row arrays. Otherwise it is a flat array of first-column values,
            // so rows A and B with one output give an array of "A" and "B".
            var content = listOrderedValues.Length == 0 && !(listMultiFieldData?.Count > 0)
                ? "[]"
                : (listMultiFieldData?.Count > 0
                     ? JavascriptWriter.GetComplexArray(listMultiFieldData)
                     : JavascriptWriter.GetArray(listOrderedValues));

            return new RuntimeListCacheItem(content, header, columnDefns, listContents, listOrderedValues, state.QueryName);
        }

        /// <summary>
        /// Used by the RuntimeCat variants. It stores no serialized content or header. Column
        /// definitions come from per-output metadata in MetadataXml instead of GetColumnDefns.
        /// </summary>
        protected RuntimeListCacheItem BuildRuntimeCatObjectToCache(MethodResult methodResult, EvaluateState state)
        {
            processResults(methodResult, state, out string[] listOrderedValues, out List<string[]> listMultiFieldData, out CaseInsensitiveDictionary<string[]> listContents);

            var lcolDefns = new List<RuntimeListColumnDefn>();
            foreach (var output in state.Outputs)
            {
                var md = ColumnMetadata.Extract(state.MetadataXml, output);
                // An output with no metadata becomes a column that is neither visual nor hidden
                // and has a null width.
                var lcol = new RuntimeListColumnDefn(output, null, md?.IsVisualColumn ?? false, md?.IsHidden ?? false, md?.Width );
                lcolDefns.Add(lcol);
            }

            return new RuntimeListCacheItem(null, null, lcolDefns.ToArray(), listContents, listOrderedValues, state.QueryName);
        }

        /// <summary>
        /// Rows are deduplicated on their first-column value using listContents' key comparison.
        /// The first occurrence wins and keeps its position. With zero outputs, no rows are read,
        /// the arrays come back empty and listMultiFieldData stays null.
        /// </summary>
        private void processResults(MethodResult methodResult, EvaluateState state, out string[] listOrderedValues, out List<string[]> listMultiFieldData, out CaseInsensitiveDictionary<string[]> listContents)
        {
            var orderedValues = new List<string>();
            listContents = new CaseInsensitiveDictionary<string[]>();
            listMultiFieldData = null;

            var outputs = state.Outputs;
            if (1 == outputs.Length)
            {
                for (int r = 0; r < methodResult.ResultCount; r++)
                {
                    var v = safeRead(methodResult[r, 0]);
                    if (listContentsSet(listContents, new[] { v }))
                    {
                        orderedValues.Add(v);
                    }
                }
            }
            else if (outputs.Length > 1)
            {
                listMultiFieldData = new List<string[]>();
                for (int r = 0; r < methodResult.ResultCount; r++)
                {
                    var v = safeRead(methodResult[r, 0]);
                    var nameValues = new string[outputs.Length];
                    nameValues[0] = v;
                    // The row array is registered before its other columns are filled. The
                    // dictionary entry shares the same array, so it ends up holding the full row.
                    if (listContentsSet(listContents, nameValues))
                    {
                        orderedValues.Add(v);

                        for (int i = 1; i < outputs.Length; ++i)
                            nameValues[i] = safeRead(methodResult[r, i]);

                        listMultiFieldData.Add(nameValues);
                    }
                }
            }

            listOrderedValues = orderedValues.ToArray();
        }

        /// <summary>
        /// Adds v under its first element only when that key is not yet present, and reports
        /// whether it was added.
        /// </summary>
        internal static bool listContentsSet(CaseInsensitiveDictionary<string[]> set, string[] v)
        {
            if (set.ContainsKey( v[0] ))
                return false;

            set.Add(v[0], v);
            return true;
        }

        internal static string safeRead(object val)
        {
            // Null becomes an empty string, so null and empty first-column cells count as the same
            // key.
            var result = val?.ToString();
            if (result == null)
            {
                result = string.Empty;
            }

            return result;
        }
    }
    #endregion

    #region CreateListLibUser class
    internal class CreateListLibUser : CreateListLib
    {
        public CreateListLibUser(ICustomFunctionCache cache) : base(cache) { }

        public override string Name => "CreateListLibUser";
    }
    #endregion

    #region CreateListLibGlobal class
    internal class CreateListLibGlobal : CreateListLib
    {
        public CreateListLibGlobal(ICustomFunctionCache cache) : base(cache) { }

        public override string Name => "CreateListLibGlobal";
    }
    #endregion

    #region RuntimeCat_CreateListLib class
    internal class RuntimeCat_CreateListLib : CreateListLib
    {
        public new const string FunctionName = "RuntimeCat_CreateListLib";

        public RuntimeCat_CreateListLib(ICustomFunctionCache cache) : base(cache)
        {
        }

        public override string Name => FunctionName;
        /// <summary>
        /// One extra leading argument, the runtime category id, is removed before the remaining
        /// arguments reach CreateListLib's handling.
        /// </summary>
        public override int MinArgs => base.MinArgs + 1;
        public override int MaxArgs => base.MaxArgs + 1;
        /// <summary>
        /// CacheKey reports the inherited name, "CreateListLib", rather than this function's own
        /// name.
        /// </summary>
        public override string CacheKey => base.Name;

        public override object Evaluate(object[] args)
        {
            var skippedArgs = args.Skip(1).ToArray();
            var evalState = new EvaluateState(this,  skippedArgs, dbCheck: false);
            var evalCacheResult = EvaluateImpl(evalState, BuildRuntimeCatObjectToCache, BuildErrorObjectToCache);
            var key = evalCacheResult.Item1;

            if (evalCacheResult.Item2)
            {
                // The category cache is touched only when EvaluateImpl's second tuple element is
                // true.
                updateRuntimeCatCache(catId: args[0].ToString(), key: key);
            }

            return key;
        }

        private void updateRuntimeCatCache(string catId, string key)
        {
            // The item is copied only when the category cache exists, its key differs from the new
            // one, and the item is still in the function cache. Re-evaluating to the same key does
            // nothing.
            var catCache = CustomFunctionUtil.GetRuntimeCategoryCache(this, catId);
            if (catCache != null && key != catCache.Key && CustomFunctionBase.TryGetFromCache2(this, key, out object value))
            {
                catCache.SetValue(key, value);
            }
        }
    }
    #endregion

    #region RuntimeCat_CreateListLibIF class
    internal class RuntimeCat_CreateListLibIF : CreateListLibIF
    {
        public new const string FunctionName = "RuntimeCat_CreateListLibIF";

        public RuntimeCat_CreateListLibIF(ICustomFunctionCache cache) : base(cache)
        {
        }

        public override string Name => FunctionName;
        public override int MinArgs => base.MinArgs + 1;
        public override int MaxArgs => base.MaxArgs + 1;
        public override string CacheKey => base.Name;

        public override object Evaluate(object[] args)
        {
            string key;
            bool updateCatCache;

            // args[1] is the condition. When it is false, no query runs: the Missing item is saved
            // under "DEFAULT", and the category cache is still updated with that key.
            var ifSatisfied = Renlerio.Common.MiscUtil.SafeConvertToBool(args[ 1 ]);
            if (!ifSatisfied)
            {
                key = CustomFunctionBase.SaveToCache(this, "DEFAULT", BuildErrorObjectToCache(null));
                updateCatCache = true;
            }
            else
            {
                // The category id and the condition are skipped, and the rest are evaluated as
                // CreateListLibIF arguments.
                var skippedArgs = args.Skip(2).ToArray();
                var evalState = new EvaluateState(this, skippedArgs, dbCheck: false);
                var evalCacheResult = EvaluateImpl(evalState, BuildRuntimeCatObjectToCache, BuildErrorObjectToCache);
                key = evalCacheResult.Item1;
                updateCatCache = evalCacheResult.Item2;
            }

            if (updateCatCache)
            {
                updateRuntimeCatCache(catId: args[0].ToString(), key: key);
            }

            return key;
        }

        private void updateRuntimeCatCache(string catId, string key)
        {
            // Same conditions as RuntimeCat_CreateListLib's copy: the cache exists, the key
            // differs and the item is still cached.
            var catCache = CustomFunctionUtil.GetRuntimeCategoryCache(this, catId);
            if (catCache != null && key != catCache.Key && CustomFunctionBase.TryGetFromCache2(this, key, out object value))
            {
                catCache.SetValue(key, value);
            }
        }
    }
    #endregion
}
