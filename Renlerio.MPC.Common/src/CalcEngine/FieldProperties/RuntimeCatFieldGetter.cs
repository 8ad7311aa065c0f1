/*
 * Builds, for each runtime category of a model, the list of field descriptions for that category's
 * runtime list. RetrieveFieldInfos loads the cached prop sheet and the runtime categories for the
 * model's publish set and series. It then hands each category to getFieldInfosPerPropPerCat, which
 * calls getFieldInfosForCat. That method turns every list column mapping into a field through
 * getFieldInfoFromPropSheet, which finds the property's row in the prop sheet by its formula text.
 * Each stage writes its intermediate result to Spew, and the final result is a dictionary keyed by
 * category id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.DAL.Models;
using Renlerio.MPC.Common.DAL.Services;

namespace Renlerio.MPC.Common.CalcEngine.FieldProperties
{
    internal class RuntimeCatFieldGetter : FieldGetterBase<RuntimeCatFieldInfo>
    {
        /// <summary>
        /// One data service per getter instance, used only by RetrieveFieldInfos to load the
        /// runtime categories.
        /// </summary>
        private readonly CalcEngineRuntimeCategoryDataService _runtimeCatDataService = new CalcEngineRuntimeCategoryDataService();

        internal override Dictionary<string, List<RuntimeCatFieldInfo>> RetrieveFieldInfos(MasterCategoryOptionInfo masterCategoryOptionInfo, CompatEngine compatEngine)
        {
            // The cached sheet is cast to PropSheetFarPoint, so a sheet of any other type throws
            // InvalidCastException here.
            var fps = (PropSheetFarPoint)PropSheet.FromCache(masterCategoryOptionInfo, compatEngine, true, true);

            // The same ModelIdentifier is cast to both PublishSetIdentifier and SeriesIdentifier,
            // so it must be castable to both or this call throws InvalidCastException.
            IEnumerable<CalcEngineRuntimeCatDto> runtimeCats = _runtimeCatDataService.GetRuntimeCategories(
                     ((PublishSetIdentifier)masterCategoryOptionInfo.ModelInfo.ModelIdentifier).PublishSetId,
                     ((SeriesIdentifier)masterCategoryOptionInfo.ModelInfo.ModelIdentifier).SeriesId
             );
            Spew.WriteLine(() =>
            {
                var infoList = new List<string>();
                if (runtimeCats.Any())
                {
                    infoList.Add($"{nameof(RuntimeCatFieldGetter)}.{nameof(RetrieveFieldInfos)} - {nameof(runtimeCats)} ({runtimeCats.Count()}):  (catID : RuntimeListID)");
                    int i = 0;
                    foreach (var s in runtimeCats.ToList())
                    {
                        // Entries are numbered from 1 and right-aligned to three places, e.g. '  [
                        // 1] ' then '  [  2] '.
                        infoList.Add($"  [{++i,3}] {s.CategoryId} : {s.RuntimeListId}");
                    }
                }
                else
                {
                    infoList.Add($"{nameof(RuntimeCatFieldGetter)}.{nameof(RetrieveFieldInfos)} - {nameof(runtimeCats)} (none)");
                }
                return infoList;
            });

            var fieldInfos = getFieldInfosPerPropPerCat(
                       ((PublishSetIdentifier)masterCategoryOptionInfo.ModelInfo.ModelIdentifier).PublishSetId,
                       runtimeCats.Select(c => (c.CategoryId, c.RuntimeListId)),
                       fps);

            return fieldInfos;
        }


        /// <summary>
        /// Keys are category ids, so a category id that appears twice in runtimeCats makes
        /// ToDictionary throw ArgumentException. ToList forces each category's deferred field
        /// sequence to be built here.
        /// </summary>
        private Dictionary<string, List<RuntimeCatFieldInfo>> getFieldInfosPerPropPerCat(int publishSetId, IEnumerable<(string catId, string runtimeListId)> runtimeCats, PropSheetFarPoint fps)
        {
            Dictionary<string, List<RuntimeCatFieldInfo>> fieldsInfo = runtimeCats
                .Select(cat => (cat.catId, fieldInfos: getFieldInfosForCat(publishSetId, cat.catId, cat.runtimeListId, fps)))
                .Where(x => x.fieldInfos != null)
                .ToDictionary(x => x.catId, x => x.fieldInfos.ToList());

            Spew.WriteLine(() =>
            {
                var infoList = new List<string>();
                if (fieldsInfo.Any())
                {
                    infoList.Add($"{nameof(RuntimeCatFieldGetter)}.{nameof(getFieldInfosPerPropPerCat)} - {nameof(fieldsInfo)} ({fieldsInfo.Count}):");
                    int i = 0;
                    foreach (var s in fieldsInfo)
                    {
                        infoList.Add($"  [{++i,3}] {s.Key} : {string.Join(", ", s.Value?.Select(f => f.ToString()) ?? Enumerable.Empty<string>())}");
                    }
                }
                else
                {
                    infoList.Add($"{nameof(RuntimeCatFieldGetter)}.{nameof(getFieldInfosPerPropPerCat)} - {nameof(fieldsInfo)} (none)");
                }
                return infoList;
            });

            return fieldsInfo;
        }

        private IEnumerable<RuntimeCatFieldInfo> getFieldInfosForCat(int publishSetId, string catId, string runtimeListId, PropSheetFarPoint fps)
        {
            // A null mapping result becomes an empty sequence, so a category without mappings
            // still yields an entry with an empty list.
            IEnumerable<ListColumnMapping> listMapping = RetrieveRuntimeListMappings(publishSetId, catId, runtimeListId) ?? Enumerable.Empty<ListColumnMapping>();
            // The Select is deferred: getFieldInfoFromPropSheet runs for each mapping every time
            // this sequence is enumerated.
            IEnumerable<RuntimeCatFieldInfo> fieldInfosFromPropSheet = listMapping != null ? listMapping.Select(m => getFieldInfoFromPropSheet(fps, m, catId, runtimeListId)) : null;

            Spew.WriteLine(() =>
            {
                List<string> spew_fieldInfos(IEnumerable<RuntimeCatFieldInfo> fieldInfos)
                {
                    var infoList = new List<string>();
                    if (fieldInfos != null)
                    {
                        var fieldInfoStrings = fieldInfos.Select(f => f.ToString());
                        infoList.Add($"  {nameof(RuntimeCatFieldGetter)}.{nameof(getFieldInfosForCat)} - {nameof(catId)} = '{catId}'   {nameof(runtimeListId)} = '{runtimeListId}'   fieldInfos ({fieldInfoStrings.Count()}): {string.Join(",   ", fieldInfoStrings)}");
                        fieldInfoStrings.ForEach(s => infoList.Add($"   {s}"));
                    }
                    return infoList;
                }

                return spew_fieldInfos(fieldInfosFromPropSheet);
            });

            return fieldInfosFromPropSheet;
        }

        private RuntimeCatFieldInfo getFieldInfoFromPropSheet(PropSheetFarPoint fps, ListColumnMapping mapping, string catId, string runtimeListId)
        {
            var propFormulaText = mapping.Target?.GetFormulaText();
            // Without formula text the prop sheet is not searched, and row 0 is used for the data
            // type and flag lookups.
            int propRow = string.IsNullOrEmpty(propFormulaText) ? 0 : fps.GetCellRow(catId, propFormulaText);
            return new RuntimeCatFieldInfo(
                propFormulaText,
                fps.GetPropDataType(propRow),
                fps.HasAnyFlag(propRow, 114688L),
                runtimeListId,
                int.TryParse(mapping.Id, out var _) ? mapping.Id : $"\"{mapping.Id}\"",
                propRow,
                catId);
        }
    }
}
