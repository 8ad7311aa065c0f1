/*
 * Rebuilds the category's selections from a runtime list source for the LNK type. A null, Missing
 * or empty source removes the whole category from the configuration and resets the cached item.
 * Otherwise, selections whose Id is not in the source are deleted first. The remaining selections
 * are then paired with source values by InterleaveOptions, and each pair is either added through
 * the engine or refreshed in place. Subcategory overrides are rebuilt from the auto-map only when
 * it has a subcategory column, and the result holds just the selections added or updated.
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
    internal sealed class RuntimeCategoryOptionSetLNK : RuntimeCategoryOptionSet
    {
        internal RuntimeCategoryOptionSetLNK(IUserCategory cat) : base(cat)
        {
        }

        public override RuntimeCategoryType Type => RuntimeCategoryType.LNK;

        protected override IEnumerable<ISelection> ImportOptionsImpl(ICompatEngine engine, RuntimeListCacheItemBase src, ImportOptionMode mode, RuntimeCategoryAutoMapProps autoMaps)
        {
            var appliedSelections = new List<ISelection>();
            // Any of these three means there are no runtime values, so the category itself is
            // dropped rather than emptied option by option.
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

            // This snapshot is taken after the deletions above, so interleaving only sees
            // selections whose Id is still in the source.
            var origCatOptions = Category.EnumSelections().ToArray();
            //don't care about excess originals
            IEnumerable<OptionRef> optionsRefd = InterleaveOptions(src, origCatOptions, MissingSelectionBehavior.Ignore);
            // A single-select category keeps only the first reference, so a three-value source
            // yields one option.
            if (!Category.IsMultiSelect && src.Count > 1)
            {
                optionsRefd = optionsRefd.First().ToEnumerable();
            }

            // This is null when the auto-map has no subcategory column, so the override step at
            // the end is skipped and the category's subcategories stay as they are.
            var subCatsApplied = (autoMaps.IndexSubCatID != -1) ? new List<SubCategory>() : null;
            var subCatAppliedNbr = 0;

            foreach (var optionItem in optionsRefd)
            {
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

            // Repeated subcategory Ids are collapsed before the override, so several options
            // sharing a subcategory produce it once.
            if (subCatsApplied != null)
                Category.OverrideSubCategories(
                    subCatsApplied.Distinct(x => x.Id));

            return appliedSelections;
        }
    }
}
