/*
 * Rebuilds the category's selections from a runtime list source for the SLK type, following the
 * same delete, interleave and apply steps as the LNK set. A null, Missing or empty source drops
 * the category from the configuration and resets the cached item. It differs in two places: a
 * single-select category prefers a reference to an existing selection over the first one, and
 * references flagged as deleted are skipped. It also exposes its own DeletedOptions tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.CalcEngine;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Picker;
namespace Renlerio.MPC.Common
{
    internal sealed class RuntimeCategoryOptionSetSLK : RuntimeCategoryOptionSet
    {
        /// <summary>
        /// The tracker is created once per instance and returned on every read, so callers share
        /// one tracker for this category; this class itself does not write to it.
        /// </summary>
        public override RuntimeCategoryOptionTracker DeletedOptions { get; } = new RuntimeCategoryOptionTracker();

        internal RuntimeCategoryOptionSetSLK(IUserCategory cat) : base(cat)
        {
        }

        public override RuntimeCategoryType Type => RuntimeCategoryType.SLK;

        protected override IEnumerable<ISelection> ImportOptionsImpl(ICompatEngine engine, RuntimeListCacheItemBase src, ImportOptionMode mode, RuntimeCategoryAutoMapProps autoMaps)
        {
            var appliedSelections = new List<ISelection>();
            if (src == null || src == RuntimeListCacheItem.Missing || src.Count == 0)
            {
                engine.DeleteFromConfig(Category, true);
                ResetCacheItem(false);
                return appliedSelections;
            }

            //delete current options no longer required
            foreach (var sel in Category.EnumSelections().Where(sel => !src.IsValueInList(sel.Id)).ToArray())
            {
                engine.DeleteFromConfig(sel, true);
            }

            // Taken after the deletions above, so interleaving never sees selections whose Id is
            // absent from the source.
            var origCatOptions = Category.EnumSelections().ToArray();
            IEnumerable<OptionRef> optionsRefd = InterleaveOptions(src, origCatOptions, MissingSelectionBehavior.Ignore).ToList();
            if (!Category.IsMultiSelect && src.Count > 1)
            {
                // A reference to an already configured selection is preferred, so with source
                // values A and B and only B currently selected, B is kept instead of A being
                // added. With no existing match, the first reference is used.
                var existingOption = optionsRefd.FirstOrDefault(x => x.IsExisting);
                optionsRefd = (existingOption != null) ? existingOption.ToEnumerable() : optionsRefd.First().ToEnumerable();
            }

            var subCatsApplied = (autoMaps.IndexSubCatID != -1) ? new List<SubCategory>() : null;
            var subCatAppliedNbr = 0;

            foreach (var optionItem in optionsRefd)
            {
                // Deleted references are neither added, refreshed nor counted toward
                // subcategories.
                if (optionItem.IsDeleted) continue;

                var optValue = optionItem.OptionId;
                var subCatID = autoMaps.GetSubCatID(optValue);
                if (!string.IsNullOrEmpty(subCatID))
                    subCatsApplied.Add(new SubCategory(++subCatAppliedNbr, subCatID, subCatID));

                if (optionItem.IsNew)
                {
                    var newOption = engine.AddToConfig(Category, true, GetPropertyOverrides(optValue, autoMaps));
                    if (newOption != null)
                    {
                        newOption.RuntimeOptionExists = true;
                        appliedSelections.Add(newOption);
                    }
                }
                else
                {
                    var existingOption = optionItem.Selection;
                    if (existingOption != null)
                    {
                        existingOption.RuntimeOptionExists = true;
                        existingOption.UpdateRuntimeProperties(GetPropertyOverrides(optValue, autoMaps));
                        appliedSelections.Add(existingOption);
                    }
                }
            }

            if (subCatsApplied != null)
                Category.OverrideSubCategories(
                    subCatsApplied.Distinct(x => x.Id));

            return appliedSelections;
        }
    }
}
