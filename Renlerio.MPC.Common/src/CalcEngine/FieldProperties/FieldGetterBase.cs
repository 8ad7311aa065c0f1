/*
 * Base for calc-engine field getters: each subclass builds lists of field infos grouped under
 * string keys, and this base adds a shared runtime-list lookup plus diagnostic text builders.
 * RetrieveRuntimeListMappings asks the data service for a runtime list's info and parses its
 * column-mapping string into mappings, logging each step through Spew. The log text goes to Spew
 * inside lambdas and lazy iterators, so Spew decides when that text is built.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.DAL.Models;
using System.Linq;
using Renlerio.MPC.Common.DAL.Services;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CalcEngine.FieldProperties
{
    internal abstract class FieldGetterBase<T> where T : FieldInfoBase
    {
        /// <summary>
        /// Each getter instance creates its own data service, which every call to
        /// RetrieveRuntimeListMappings uses.
        /// </summary>
        protected readonly ICalcEngineRuntimeListDataService _runtimeListDataService = new CalcEngineRuntimeListDataService();

        internal abstract Dictionary<string, List<T>> RetrieveFieldInfos(MasterCategoryOptionInfo masterCategoryOptionInfo, CompatEngine compatEngine);

        /// <summary>
        /// Returns null, not an empty sequence, when no runtime list matches publishSetId and
        /// runtimeListId, so callers must check for null; catId is only logged.
        /// </summary>
        internal IEnumerable<ListColumnMapping> RetrieveRuntimeListMappings(int publishSetId, string catId, string runtimeListId)
        {
            Spew.WriteLine(() => $"{nameof(RetrieveRuntimeListMappings)} - called; runtimeListId: --> {runtimeListId} <--, catId: {catId}, publishSetId: {publishSetId}");

            var runtimeListInfo = _runtimeListDataService.GetRuntimeListInfo(publishSetId, runtimeListId);

            if (runtimeListInfo == null)
            {
                Spew.WriteLine(() => $"{nameof(FieldGetterBase<T>)}.{nameof(RetrieveRuntimeListMappings)} - runtimeListInfo:  (null)");
                return null;
            }

            Spew.WriteLine(() => $"{nameof(FieldGetterBase<T>)}.{nameof(RetrieveRuntimeListMappings)} - runtimeListInfo:  " + runtimeListInfo.ToString());

            var columnMappings = ListColumnMappings.FromStringForRuntime(runtimeListInfo.ColumnMappings);

            Spew.WriteLine(() => spew_columnMappings(columnMappings));

            return columnMappings;
        }

        /// <summary>
        /// Builds a header line holding the count, then one line per field info numbered from 1 and
        /// right-aligned to three places, for example "  [  1] ...".
        /// </summary>
        protected IEnumerable<string> spew_fieldInfos(IEnumerable<T> fieldInfos)
        {
            // Materializing once lets the count and the numbered lines come from the same pass
            // over the input.
            var list = fieldInfos.ToList();

            yield return $"{nameof(fieldInfos)} - {nameof(fieldInfos)} ({list.Count}):";

            var i = 0;
            foreach (var fieldInfo in list)
            {
                yield return $"  [{++i,3}] {fieldInfo}";
            }
        }

        private IEnumerable<string> spew_columnMappings(IEnumerable<ListColumnMapping> columnMappings)
        {
            var list = columnMappings.ToList();
            yield return $"{nameof(FieldGetterBase<T>)}.{nameof(RetrieveRuntimeListMappings)} - {nameof(columnMappings)} ({list.Count}) (Id => OutputParamId, Target):";
            var i = 0;
            foreach (var fieldInfo in list)
            {
                // Each mapping prints as its Id, then its output parameter id and the display text
                // of its target.
                yield return $"  [{++i,3}] {fieldInfo.Id} => OutputParamId:{fieldInfo.OutputParamId}, Target:{fieldInfo.Target.ObjectInfo(t => t.GetDisplayText())}";
            }
        }
    }
}
