/*
 * Reconciles a URM category's selections with the runtime option list src. Selections whose IDs
 * are no longer in src are deleted from the configuration first. In Normal mode the remaining
 * selections are then cross-referenced with src and updated; in other modes, options marked new
 * are added through the engine. Both paths gather subcategory IDs from autoMaps in option order
 * and install them on the category, and the method returns the selections it updated or added.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Picker;

namespace Renlerio.MPC.Common
{
    internal sealed class RuntimeCategoryOptionSetURM : RuntimeCategoryOptionSet
    {
        internal RuntimeCategoryOptionSetURM(IUserCategory cat) : base(cat)
        {
        }

        public override RuntimeCategoryType Type => RuntimeCategoryType.URM;

        public override bool AllowAddByRule => true;

        protected override IEnumerable<ISelection> ImportOptionsImpl(ICompatEngine engine, RuntimeListCacheItemBase src, ImportOptionMode mode, RuntimeCategoryAutoMapProps autoMaps)
        {
            var updatedConfigOptions = new List<ISelection>();
            // In Normal mode a category with no selections returns an empty list at once, so
            // nothing is deleted and the subcategories are left as they were.
            if (mode == ImportOptionMode.Normal && !Category.HasSelections)
            {
                return updatedConfigOptions;
            }
            // remove selections that don't exist in src
            var deletedSelections = Category.EnumSelections().Where(sel => !src.IsValueInList(sel.Id)).ToArray();
            foreach (var dSel in deletedSelections)
            {
                engine.DeleteFromConfig(dSel, deleteFromOL: true);
            }

            // Read again after the deletions, so only surviving selections are matched against
            // src.
            var cachedSelections = Category.EnumSelections().ToArray();

            var missingSubCats = new List<SubCategory>();
            int sortOrder = 0;
            if (mode == ImportOptionMode.Normal)
            {
                IEnumerable<OptionRef> selectionOrders = CrossReferenceOptions(src, cachedSelections);

                foreach (var selOption in selectionOrders)
                {
                    string optId = selOption.OptionId;
                    string subcat;
                    Selection sel = selOption.Selection;
                    // Missing options stay in the result, flagged as not present at runtime, and
                    // keep their current subcategory instead of a mapped one.
                    if (selOption.IsMissing)
                    {
                        sel.RuntimeOptionExists = false;
                        subcat = sel.SubCategory.Id;
                    }
                    else
                    {
                        sel.RuntimeOptionExists = true;
                        subcat = autoMaps.GetSubCatID(optId);
                        sel.UpdateRuntimeProperties(GetPropertyOverrides(optId, autoMaps));
                    }
                    updatedConfigOptions.Add(sel);
                    // sortOrder is pre-incremented, so the first subcategory gets 1. Repeated IDs
                    // add further entries, so A, B, A gives orders 1, 2, 3, and the list is
                    // reduced to one entry per Id when applied below.
                    if (!string.IsNullOrEmpty(subcat)) missingSubCats.Add(new SubCategory(++sortOrder, subcat, subcat));
                }
            }
            else
            {  // rebuild imported options
                var selectionOrders = InterleaveOptions(src, cachedSelections, MissingSelectionBehavior.Ignore);
                foreach (var optRef in selectionOrders)
                {
                    string optId = optRef.OptionId;
                    var subcat = autoMaps.GetSubCatID(optId);
                    if (!string.IsNullOrEmpty(subcat)) missingSubCats.Add(new SubCategory(++sortOrder, subcat, subcat));

                    ISelection? sel;
                    if (optRef.IsNew)
                    {
                        // A null result from AddToConfig leaves that option out of the returned
                        // list.
                        sel = engine.AddToConfig(Category, true, GetPropertyOverrides(optId, autoMaps));
                        if (sel != null)
                        {
                            sel.RuntimeOptionExists = true;
                            updatedConfigOptions.Add(sel);
                        }
                    }
                    else
                    {
                        sel = optRef.Selection;
                        if (sel != null)
                        {
                            sel.RuntimeOptionExists = true;
                            sel.UpdateRuntimeProperties(GetPropertyOverrides(optId, autoMaps));
                            updatedConfigOptions.Add(sel);
                        }
                    }
                }
            }
            Category.OverrideSubCategories(missingSubCats.Distinct(x => x.Id));
            return updatedConfigOptions;
        }
    }
}
