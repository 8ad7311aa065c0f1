/*
 * Merges a runtime list source into the category's selections for the SUG type, and leaves the
 * category untouched when the source is null, Missing or empty. InterleaveOptions runs with
 * Append, so selections not in the source are kept, flagged as not existing at runtime and keep
 * their subcategory. New values are added through the engine and matched ones are refreshed.
 * References flagged as deleted are skipped. Subcategory overrides are always replaced, and only
 * added or refreshed selections are returned.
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
    internal sealed class RuntimeCategoryOptionSetSUG : RuntimeCategoryOptionSet
    {
        /// <summary>
        /// Backs DeletedOptions; because it is readonly, the same tracker lives as long as this
        /// set.
        /// </summary>
        private readonly RuntimeCategoryOptionTracker _deletedOptionTracker = new RuntimeCategoryOptionTracker();

        internal RuntimeCategoryOptionSetSUG(IUserCategory cat) : base(cat)
        {
        }

        public override RuntimeCategoryType Type => RuntimeCategoryType.SUG;

        public override RuntimeCategoryOptionTracker DeletedOptions => _deletedOptionTracker;

        protected override IEnumerable<ISelection> ImportOptionsImpl(ICompatEngine engine, RuntimeListCacheItemBase src, ImportOptionMode mode, RuntimeCategoryAutoMapProps autoMaps)
        {
            var appliedSelections = new List<ISelection>();
            // Returns before any deletion or subcategory override, so the current selections and
            // subcategories stay as they are.
            if (src == null || src == RuntimeListCacheItem.Missing || src.Count == 0)
                return appliedSelections;

            var origCatOptions = Category.EnumSelections().ToArray();
            //don't care about excess originals
            IEnumerable<OptionRef> optionsRefd = InterleaveOptions(src, origCatOptions, MissingSelectionBehavior.Append).ToList();
            if (!Category.IsMultiSelect && src.Count > 1)
            {
                optionsRefd = optionsRefd.First().ToEnumerable();
            }

            var subCatsApplied = new List<SubCategory>();
            var subCatAppliedNbr = 0;

            foreach (var optionItem in optionsRefd)
            {
                if (optionItem.IsDeleted) continue;
                var optValue = optionItem.OptionId;
                string subCatID;

                if (optionItem.IsNew)
                {
                    // The subcategory is read before AddToConfig, so it is recorded even if the
                    // engine returns null.
                    subCatID = autoMaps.GetSubCatID(optValue);
                    var newOption = engine.AddToConfig(Category, true, GetPropertyOverrides(optValue, autoMaps));
                    if (newOption != null)
                    {
                        newOption.RuntimeOptionExists = true;
                        appliedSelections.Add(newOption);
                    }
                }
                else
                {
                    var exsitingOption = optionItem.Selection;

                    if (optionItem.IsMissing)
                    {
                        // The selection is kept in the category but not returned as applied, and
                        // its existing subcategory Id joins the overrides.
                        exsitingOption.RuntimeOptionExists = false;
                        subCatID = exsitingOption.SubCategory.Id;
                    }
                    else
                    {
                        exsitingOption.RuntimeOptionExists = true;
                        exsitingOption.UpdateRuntimeProperties(GetPropertyOverrides(optValue, autoMaps));

                        subCatID = autoMaps.GetSubCatID(optValue);
                        appliedSelections.Add(exsitingOption);
                    }
                }

                if (!string.IsNullOrEmpty(subCatID))
                    subCatsApplied.Add(new SubCategory(++subCatAppliedNbr, subCatID, subCatID));
            }

            // Called even with an empty list, so the previous overrides are always replaced.
            Category.OverrideSubCategories(
                subCatsApplied.Distinct(x => x.Id));

            return appliedSelections;
        }
    }
}
