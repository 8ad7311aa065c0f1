/*
 * Keeps the runtime option list for one user category and reconciles it with incoming runtime list
 * data. The state has three parts: column definitions, a case-insensitive map from option id to a
 * row of values, and an ordered id list. updateCacheItem publishes these together as CacheItem.
 * Create picks a subclass by the category's runtime type, and that subclass implements
 * ImportOptionsImpl, often classifying options into OptionRef records through InterleaveOptions or
 * CrossReferenceOptions. ImportOptions first remaps stored rows to the source's columns, then runs
 * the subclass import and hands the added selections to the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Picker;

namespace Renlerio.MPC.Common
{
	public abstract class RuntimeCategoryOptionSet : IRuntimeCategoryOptionSet
    {
        public enum ImportOptionMode { Normal, Initialization, Subset }

        /// <summary>
        /// Returns null for any runtime type without a case here, so a caller can get no option set
        /// back.
        /// </summary>
        public static RuntimeCategoryOptionSet Create(IUserCategory category)
        {
            switch (category.RuntimeType)
            {
                case RuntimeCategoryType.LNK: return new RuntimeCategoryOptionSetLNK(category);
                case RuntimeCategoryType.SUG: return new RuntimeCategoryOptionSetSUG(category);
                case RuntimeCategoryType.SLK: return new RuntimeCategoryOptionSetSLK(category);
                case RuntimeCategoryType.REQ: return new RuntimeCategoryOptionSetREQ(category);
                case RuntimeCategoryType.USR: return new RuntimeCategoryOptionSetUSR(category);
                case RuntimeCategoryType.URM: return new RuntimeCategoryOptionSetURM(category);
                default: return null;
            }
        }


        public abstract RuntimeCategoryType Type { get; }

        public IUserCategory Category { get; }
        /// <summary>
        /// False unless a subclass overrides it.
        /// </summary>
        public virtual bool AllowAddByRule => false;

        /// <summary>
        /// The shared Void tracker ignores every call, so by default no deletions are recorded. A
        /// subclass opts in by returning its own tracker, which IsTrackingDeletedOptions detects by
        /// reference.
        /// </summary>
        public virtual RuntimeCategoryOptionTracker DeletedOptions
            => RuntimeCategoryOptionTracker.Void;
        public bool IsTrackingDeletedOptions => !ReferenceEquals(DeletedOptions, RuntimeCategoryOptionTracker.Void);

        public string CacheKey { get; set; }

        /// <summary>
        /// The lookup ignores the case of optionId and returns null, not an empty array, when the
        /// option has no stored row.
        /// </summary>
        public string[] GetOptionValues(string optionId)
            => _values.TryGetValue(optionId, out string[] values) ? values : null;

        /// <summary>
        /// Never null: before the first published import this yields the shared Missing sentinel,
        /// which remapColumns compares against by reference.
        /// </summary>
        public RuntimeListCacheItemBase CacheItem
            => _categoryCacheItem ?? RuntimeListCacheItem.Missing;
        private RuntimeListCacheItemBase _categoryCacheItem;

        private RuntimeListColumnDefn[] _columns;
        private CaseInsensitiveDictionary<string[]> _values;
        private List<string> _ids;

        protected RuntimeCategoryOptionSet(IUserCategory category)
        {
            Category = category;
            // Forced so that the column, value and id fields exist before any import reads them.
            ResetCacheItem(true);
        }
        /// <summary>
        /// Without forceReset, state is cleared only when a cache item has been published;
        /// otherwise the fields are left as they are.
        /// </summary>
        protected void ResetCacheItem(bool forceReset = false)
        {
            if (forceReset || _categoryCacheItem != null)
            {
                _columns = new RuntimeListColumnDefn[0];
                _values = new CaseInsensitiveDictionary<string[]>();
                _ids = new List<string>();
                _categoryCacheItem = null;
            }
        }

        /// <summary>
        /// Clears the cache key and any tracked deletions, and clears the stored list only if a
        /// cache item has been published.
        /// </summary>
        public void Reset()
        {
            CacheKey = null;
            ResetCacheItem();
            DeletedOptions.Clear();
        }

        /// <summary>
        /// Subclass hook that ImportOptions runs after the columns are remapped. Every selection it
        /// returns is passed to engine.AppendAddedSelections.
        /// </summary>
        protected abstract IEnumerable<ISelection> ImportOptionsImpl(ICompatEngine engine, RuntimeListCacheItemBase runtimeListSource, ImportOptionMode mode, RuntimeCategoryAutoMapProps autoMaps);

        /// <summary>
        /// Ignore skips selections that are absent from the source; Append also yields them as
        /// Missing refs.
        /// </summary>
        protected enum MissingSelectionBehavior { Ignore, Append }

        /// <summary>
        /// New means in the source with no selection; Existing means in both; Missing means a
        /// selection absent from the source; Deleted means in the source with no selection and
        /// recorded in DeletedOptions.
        /// </summary>
        protected enum OptionRefState { New, Existing, Missing, Deleted }

        /// <summary>
        /// Immutable result of classifying one option; Selection is null for New and Deleted refs.
        /// </summary>
        protected class OptionRef
        {
            public OptionRef(string optionId, Selection selection, OptionRefState state)
            {
                _optionId = optionId;
                _selection = selection;
                _state = state;
            }
            public string OptionId => _optionId;
            public Selection Selection => _selection;

            public bool IsNew => OptionRefState.New == _state;
            public bool IsExisting => OptionRefState.Existing == _state;
            public bool IsMissing => OptionRefState.Missing == _state;
            public bool IsDeleted => OptionRefState.Deleted == _state;

            private readonly string _optionId;
            private readonly Selection _selection;
            private readonly OptionRefState _state;
        }

        /// <summary>
        /// The ids are copied to an array, so later changes to the list do not reach the published
        /// item.
        /// </summary>
        private void updateCacheItem()
        {
            _categoryCacheItem = new RuntimeListCacheItemBase(_columns, _values, _ids.ToArray());
        }

        /// <summary>
        /// Lazy sequence. SalesCode is yielded when optionId is non-null; Description,
        /// LongDescription and SubCatID follow only when autoMaps is given and returns a non-null
        /// value for that option.
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, object>> GetPropertyOverrides(string optionId, RuntimeCategoryAutoMapProps autoMaps = null)
        {
            if (optionId != null)
                yield return new KeyValuePair<string, object>("SalesCode", optionId);
            if (autoMaps == null)
                yield break;

            string s = autoMaps.GetDescription(optionId);
            if (s != null)
                yield return new KeyValuePair<string, object>("Description", s);

            s = autoMaps.GetLongDescription(optionId);
            if (s != null)
                yield return new KeyValuePair<string, object>("LongDescription", s);

            s = autoMaps.GetSubCatID(optionId);
            if (s != null)
                yield return new KeyValuePair<string, object>("SubCatID", s);
        }

        /// <summary>
        /// Chooses the columns for the next import. A Missing source keeps the current columns.
        /// With no published cache item, the source columns are taken with no row rewrite.
        /// Otherwise every stored row is rebuilt to the new layout when the columns differ.
        /// </summary>
        private RuntimeListColumnDefn[] remapColumns(RuntimeListCacheItemBase src)
        {
            // Determine which columns to remap to.
            var remapTo = _columns;
            if (RuntimeListCacheItem.Missing == src)
                return remapTo;
            RuntimeListColumnDefn[] columns = src.CopyColumns();
            if (RuntimeListCacheItem.Missing == CacheItem)
                return columns;
            if (remapTo.SequenceEqual(columns))
                return remapTo;

            // remapMap[i] is the old column index that holds new column i's data, matched by
            // ActualName, or -1 when the old layout lacks it. Example: old [Code, A, B] and new
            // [Code, B, C] give remapMap[1] = 2 and remapMap[2] = -1, so a row [x, a, b] gets b in
            // slot 1 and null in slot 2.
            var remapMap = new int[columns.Length];
            // ignore i == 0 because we never remap the sales code.
            for (int i = 1; i < columns.Length; i++)
            {
                string col = columns[i].ActualName;
                int idx = remapTo.FirstIndexOf(x => x.ActualName == col);
                remapMap[i] = (idx >= 0) ? idx : -1;
            }

            // Rows are rebuilt at the new width, so old columns without a match are dropped.
            var newValues = new CaseInsensitiveDictionary<string[]>(_values.Count);
            foreach (var kvp in _values)
            {
                var newRow = new string[columns.Length];
                var oldRow = kvp.Value;
                for (int i = 1; i < newRow.Length; i++)
                {
                    if (-1 == remapMap[i])
                        continue;
                    newRow[i] = oldRow[remapMap[i]];
                }
                newValues[kvp.Key] = newRow;
            }

            _values = newValues;
            return columns;
        }

        public IEnumerable<ISelection> ImportOptions(ICompatEngine engine, RuntimeListCacheItemBase runtimeListSource, ImportOptionMode mode)
        {
            Spew.WriteLine(() => $"=== ImportOptions:  runtimeListSource:{runtimeListSource}, mode:{mode}");

            // Must run before ImportOptionsImpl: it may rewrite _values to the source layout, and
            // autoMaps uses _columns when there is no source.
            _columns = remapColumns(runtimeListSource);
            RuntimeCategoryAutoMapProps autoMaps = (RuntimeListCacheItem.Missing != runtimeListSource)
                ? new RuntimeCategoryAutoMapProps(runtimeListSource, Category.RuntimeMappings)
                : new RuntimeCategoryAutoMapProps(_columns, Category.RuntimeMappings);

            IEnumerable<ISelection> importSet = this.ImportOptionsImpl(engine, runtimeListSource, mode, autoMaps);
            // ToList enumerates the subclass result at this point, so any lazy classification and
            // its state updates run before the engine receives the selections.
            engine.AppendAddedSelections(importSet.ToList());

            return importSet;
        }

        /// <summary>
        /// Adds selections only for the given ids that have none yet. Because selected ids are
        /// filtered out first, resolveOptions can yield only New or Deleted refs, and the Deleted
        /// ones are skipped. Returns an empty list for a null, Missing or empty source.
        /// </summary>
        public IEnumerable<ISelection> ImportOptions(ICompatEngine engine, RuntimeListCacheItemBase runtimeListSource,
            IEnumerable<string> runtimeOptionIds)
        {
            var retval = new List<ISelection>();
            if (null == runtimeListSource || RuntimeListCacheItem.Missing == runtimeListSource
                || runtimeListSource.Count == 0)
                return retval;

            // Snapshot taken before any adds, so selections created in the loop do not change the
            // id filter.
            Selection[] existingSelections = Category.EnumSelections().ToArray();
            IEnumerable<string> filteredIds = runtimeOptionIds.Where(
                id => existingSelections.All(s => id != s.Id));
            var importSet = resolveOptions(runtimeListSource, existingSelections, filteredIds);

            var autoMaps = new RuntimeCategoryAutoMapProps(runtimeListSource, Category.RuntimeMappings);
            var subCategories = Category.EnumSubCategories().ToList();
            // The counter is local, so added sub-categories get ids 1, 2, 3 and so on in each
            // call, whatever ids already exist; two options with the same name get two ids.
            int subCatId = 0;
            // Enumerating to the end matters: resolveOptions publishes the cache item only after
            // its last element.
            foreach (var opt in importSet.Where(opt => opt.IsNew))
            {
                string optionId = opt.OptionId;
                string subCatName = autoMaps.GetSubCatID(optionId);
                if (!string.IsNullOrEmpty(subCatName))
                    subCategories.Add(new SubCategory((++subCatId), subCatName, subCatName));
                var overrides = RuntimeCategoryOptionSet.GetPropertyOverrides(optionId, autoMaps);
                ISelection newSel = engine.AddToConfig(Category, true, overrides);
                // A null result means the engine added nothing, and the option is left out of the
                // returned list.
                if (newSel != null)
                {
                    newSel.RuntimeOptionExists = true;
                    retval.Add(newSel);
                }
            }

            // Entries that share an Id are collapsed before the category's list is replaced, so a
            // counter id equal to an existing id does not appear twice.
            Category.OverrideSubCategories(subCategories.Distinct(x => x.Id));
            return retval;
        }

        /// <summary>
        /// Rebuilds the stored ids and rows in source order and yields one OptionRef per source
        /// option; with Append it then yields a Missing ref for each selection not in the source.
        /// As an iterator, it replaces _ids, _values and the cache item only when enumerated to the
        /// end, so an abandoned enumeration leaves the old state.
        /// </summary>
        protected IEnumerable<OptionRef> InterleaveOptions(RuntimeListCacheItemBase src,
            Selection[] existingSelections, MissingSelectionBehavior behavior)
        {
            var tempIds = new List<string>();
            var tempValues = new CaseInsensitiveDictionary<string[]>();

            Selection[] missingSelections = null;
            // Computed before the source loop and ordered by Col; with Ignore it stays null and is
            // never read.
            if (MissingSelectionBehavior.Ignore != behavior)
                missingSelections = Category.EnumSelections().Where(sel => !src.IsValueInList(sel.Id))
                                            .OrderBy(sel => sel.Col).ToArray();
            foreach (string optionId in src.EnumValues())
            {
                tempIds.Add(optionId);
                tempValues[optionId] = src.CopyValues(optionId);
                // Selection ids are compared with ==, which is case-sensitive, while tempValues
                // ignores case.
                int idx = existingSelections.FirstIndexOf(x => x.Id == optionId);
                if (-1 == idx)
                {
                    // An absent option is Deleted rather than New only when a subclass tracks
                    // deletions and has recorded this id.
                    if (DeletedOptions.IsTracked(optionId))
                        yield return new OptionRef(optionId, null, OptionRefState.Deleted);
                    else
                        yield return new OptionRef(optionId, null, OptionRefState.New);
                    continue;
                }
                yield return new OptionRef(optionId, existingSelections[idx], OptionRefState.Existing);
            }

            if (MissingSelectionBehavior.Append == behavior)
            {
                // Generated rows take the source width so that they line up with its columns.
                int colCount = src.ColumnCount;
                if (0 == colCount)
                    colCount = 1; // need room for SalesCode
                foreach (Selection sel in missingSelections)
                {
                    string[] prevValues;
                    // A row kept from the previous import is carried over; otherwise a row holding
                    // only the id at index 0 is made and logged. Missing ids get a row in _values
                    // but are not added to _ids.
                    if (!_values.TryGetValue(sel.Id, out prevValues))
                    {
                        prevValues = new string[colCount];
                        prevValues[0] = sel.Id;
                        Log.Write("Generating runtime values for option [" + sel.Id
                            + "] in category [" + Category.Id + "]; information missing from configuration.");
                        tempValues[sel.Id] = prevValues;
                    }
                    else
                    {
                        tempValues[sel.Id] = _values[sel.Id];
                    }

                    yield return new OptionRef(sel.Id, sel, OptionRefState.Missing);
                }
            }

            _ids = tempIds;
            _values = tempValues;
            updateCacheItem();
        }

        /// <summary>
        /// Walks the existing selections rather than the source. A selection found in the source
        /// gets its row refreshed and an Existing ref; the rest get Missing refs. Source options
        /// without a selection are not yielded, _ids is unchanged, and the cache item is
        /// republished only after full enumeration.
        /// </summary>
        protected IEnumerable<OptionRef> CrossReferenceOptions(RuntimeListCacheItemBase src,
            Selection[] existingSelections)
        {
            foreach (Selection sel in existingSelections)
            {
                string optionId = sel.Id;
                if (src.IsValueInList(optionId))
                {
                    _values[optionId] = src.CopyValues(optionId);
                    yield return new OptionRef(optionId, sel, OptionRefState.Existing);
                }
                else
                {
                    yield return new OptionRef(optionId, sel, OptionRefState.Missing);
                }
            }

            updateCacheItem();
        }

        /// <summary>
        /// Works like the source loop of InterleaveOptions, but only for the given ids, and it
        /// appends to the current _ids and _values instead of replacing them.
        /// </summary>
        private IEnumerable<OptionRef> resolveOptions(RuntimeListCacheItemBase src,
            Selection[] existingSelections, IEnumerable<string> optionIds)
        {
            foreach (string optionId in optionIds)
            {
                _ids.Add(optionId);
                _values[optionId] = src.CopyValues(optionId);
                int idx = existingSelections.FirstIndexOf(x => x.Id == optionId);
                if (-1 == idx)
                {
                    if (DeletedOptions.IsTracked(optionId))
                        yield return new OptionRef(optionId, null, OptionRefState.Deleted);
                    else
                        yield return new OptionRef(optionId, null, OptionRefState.New);
                    continue;
                }
                yield return new OptionRef(optionId, existingSelections[idx], OptionRefState.Existing);
            }

            updateCacheItem();
        }
	}
}
