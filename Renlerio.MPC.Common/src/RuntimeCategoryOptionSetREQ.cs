/*
 * Maps a runtime list source onto the category's selections for the REQ type without deleting
 * anything. InterleaveOptions runs with Append, so current selections whose value is not in the
 * source come back as missing references. These stay in the category, are flagged as not existing
 * at runtime and keep their own subcategory. New values are added through the engine, and matched
 * ones are refreshed with auto-mapped property overrides. Subcategory overrides are always
 * replaced, and only added or refreshed selections are returned.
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
    internal sealed class RuntimeCategoryOptionSetREQ : RuntimeCategoryOptionSet
    {
        internal RuntimeCategoryOptionSetREQ(IUserCategory cat) : base(cat)
        {
        }

        public override RuntimeCategoryType Type => RuntimeCategoryType.REQ;

        protected override IEnumerable<ISelection> ImportOptionsImpl(ICompatEngine engine, RuntimeListCacheItemBase src, ImportOptionMode mode, RuntimeCategoryAutoMapProps autoMaps)
        {
            var appliedSelections = new List<ISelection>();
            var origCatOptions = Category.EnumSelections().ToArray();
            //don't care about excess originals
            IEnumerable<OptionRef> optionsRefd = InterleaveOptions(src, origCatOptions, MissingSelectionBehavior.Append).ToList();
            // A single-select category keeps only the first reference, and src.Count, not the
            // number of references, decides whether this applies.
            if (!Category.IsMultiSelect && src.Count > 1)
            {
                optionsRefd = optionsRefd.First().ToEnumerable();
            }

            var subCatsApplied = new List<SubCategory>();
            var subCatAppliedNbr = 0;

            foreach (var optionItem in optionsRefd)
            {
                var optValue = optionItem.OptionId;
                string subCatID;

                if (optionItem.IsNew)
                {
                    var newOption = engine.AddToConfig(Category, true, GetPropertyOverrides(optValue, autoMaps));
                    if (newOption != null)
                    {
                        newOption.RuntimeOptionExists = true;

                        subCatID = autoMaps.GetSubCatID(optValue);
                        appliedSelections.Add(newOption);
                    }
                    else
                    {
                        // The engine added nothing, so no subcategory is recorded for this value.
                        subCatID = null;
                    }
                }
                else
                {
                    var exsitingOption = optionItem.Selection;

                    // A missing selection keeps its current subcategory so its grouping survives
                    // the override below, but it is not returned as applied.
                    if (optionItem.IsMissing)
                    {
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

            // This runs even when the list is empty, replacing the category's subcategories with
            // whatever was collected.
            Category.OverrideSubCategories(
                subCatsApplied.Distinct(x => x.Id));

            return appliedSelections;
        }
    }
}
