/*
 * Collects, for one model, the runtime-list lookup fields of every category, keyed by category id.
 * It loads the cached prop sheet and the runtime lists defined for the model's publish set and
 * series. Each column mapping of every list is turned into a RuntimeListFieldInfo using row
 * positions from the prop sheet. The per-list results are merged per category with duplicates
 * removed, and diagnostic listings are written through Spew at each stage.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.CalcEngine;
using Renlerio.MPC.Common.DAL.Models;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CalcEngine.FieldProperties
{
    internal class RuntimeListFieldGetter : FieldGetterBase<RuntimeListFieldInfo>
    {
        internal override Dictionary<string, List<RuntimeListFieldInfo>> RetrieveFieldInfos(MasterCategoryOptionInfo masterCategoryOptionInfo, CompatEngine compatEngine)
        {
            // The cached sheet must be a PropSheetFarPoint; any other implementation makes the
            // cast throw.
            var fps = (PropSheetFarPoint)PropSheet.FromCache(masterCategoryOptionInfo, compatEngine, true, true);
            // Materialised once so the count in the diagnostics and the later projection read the
            // same items.
            var runtimeLists = _runtimeListDataService.GetRuntimeListIdsPerCategory(masterCategoryOptionInfo.ModelInfo.ModelIdentifier.PublishSetId,
                                                                                masterCategoryOptionInfo.ModelInfo.ModelIdentifier.SeriesId).ToList();
            Spew.WriteLine(() =>
            {
                if (runtimeLists.Any())
                {
                    var spew = new List<string> { $"{nameof(RuntimeListFieldGetter)}.{nameof(RetrieveFieldInfos)} - {nameof(runtimeLists)} ({runtimeLists.Count}):  (catID.propId : ListID)" };
                    // Pre-incrementing i numbers entries from 1 instead of 0.
                    spew.AddRange(runtimeLists.Select((r, i) => $"  [{++i,3}] {r.CategoryId}.{r.PropertyId} : {r.ListId}"));
                    return spew;
                }
                return new List<string> { $"{nameof(RuntimeListFieldGetter)}.{nameof(RetrieveFieldInfos)} - {nameof(runtimeLists)} (none)" };
            });

            var fieldInfos = getFieldInfosPerCat(masterCategoryOptionInfo.ModelInfo.ModelIdentifier.PublishSetId,
                runtimeLists.Select(r => (r.CategoryId, r.PropertyId, r.ListId)),
                fps);
            return fieldInfos;
        }

        private Dictionary<string, List<RuntimeListFieldInfo>> getFieldInfosPerCat(int publishSetId,
            IEnumerable<(string CategoryId, string PropertyId, string ListId)> runtimeLists, PropSheetFarPoint fps)
        {
            // Each (category, property, list) triple yields its own list of field infos; a
            // category with several runtime lists yields several entries.
            var fieldInfosPerProp = runtimeLists.Select(cat => (cat.CategoryId, FieldInfos: getFieldInfosForCat(publishSetId, cat.CategoryId,
                                                        cat.PropertyId, cat.ListId, fps).ToList()))
                                                .Where(x => x.FieldInfos != null);
            var fieldInfosPerCat = fieldInfosPerProp.GroupBy(fieldsPerProp => fieldsPerProp.CategoryId,
                                                             fieldsPerProp => fieldsPerProp.FieldInfos)
                                        .Select(g => (CategoryId: g.Key, FieldInfos: g.Aggregate(Enumerable.Empty<RuntimeListFieldInfo>(), (list1, list2) =>
                                        {
                                            return list1.Union(list2, RuntimeListFieldInfo.EqualityComparer);
                                        })
                                        .ToList()));
            // GroupBy already made category ids unique, so ToDictionary cannot meet a duplicate
            // key.
            var fieldInfos = fieldInfosPerCat.ToDictionary(x => x.CategoryId, x => x.FieldInfos);

            Spew.WriteLine(() =>
            {
                if (fieldInfos.Any())
                {
                    var spew = new List<string> { $"{nameof(RuntimeListFieldGetter)}.{nameof(getFieldInfosPerCat)} - {nameof(fieldInfos)} ({fieldInfos.Count}):" };
                    spew.AddRange(fieldInfos.Select((f, i) => $"  [{++i,3}] {f.Key} : {string.Join(", ", f.Value?.Select(x => x.ToString()) ?? Enumerable.Empty<string>())}"));
                    return spew;
                }
                return new List<string> { $"{nameof(RuntimeListFieldGetter)}.{nameof(getFieldInfosPerCat)} - {nameof(fieldInfos)} (none)" };
            });

            return fieldInfos;
        }

        /// <summary>
        /// The returned sequence is lazy, so each enumeration, including the diagnostic one, runs
        /// getFieldInfoFromPropSheet again for every mapping.
        /// </summary>
        private IEnumerable<RuntimeListFieldInfo> getFieldInfosForCat(int publishSetId, string catId, string propIdSourcedByThisList, string runtimeListId, PropSheetFarPoint fps)
        {
            var mappings = RetrieveRuntimeListMappings(publishSetId, catId, runtimeListId);

            var fieldInfosFromPropSheet = mappings.Select(m => getFieldInfoFromPropSheet(fps, m, catId, propIdSourcedByThisList, runtimeListId));
            Spew.WriteLine(() => spew_fieldInfos(fieldInfosFromPropSheet));

            return fieldInfosFromPropSheet;
        }

        private RuntimeListFieldInfo getFieldInfoFromPropSheet(PropSheetFarPoint fps, ListColumnMapping mapping, string catId, string propIdSourcedByThisList, string runtimeListId)
        {
            var targetPropId = mapping.Target?.GetFormulaText();
            // A mapping without target text gets row 0, which matches RuntimeListFieldInfo.DepRow,
            // so its formula becomes the mapping target's own text.
            var targetRow = string.IsNullOrEmpty(targetPropId) ? 0 : fps.GetCellRow(catId, targetPropId);
            var sourcePropRow = fps.GetCellRow(catId, propIdSourcedByThisList);
            // A positive dynamic-query row for the source property makes the field's formula carry
            // the runtime-list key.
            var dqRow = fps.GetRowForDynamicQuery(sourcePropRow);
            // IsDateTime is true when the target row has any flag in the given mask set.
            return new RuntimeListFieldInfo(
                new PropertyReference(catId, propIdSourcedByThisList, false),
                targetPropId,
                fps.GetPropDataType(targetRow),
                fps.HasAnyFlag(targetRow, 114688L),
                runtimeListId,
                int.TryParse(mapping.Id, out var _) ? mapping.Id : "\"" + mapping.Id + "\"",
                targetRow,
                mapping.Target, dqRow);
        }
    }
}
