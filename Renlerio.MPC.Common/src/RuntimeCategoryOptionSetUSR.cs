/*
 * Loads runtime values into a user-defined category and picks the matching strategy from the
 * import mode. Normal mode cross-references the source with the current selections and works only
 * on selections that already exist, refreshing matched ones and flagging unmatched ones as not
 * existing at runtime. Any other mode interleaves source values with current selections, adding
 * new options through the engine and refreshing matched ones. Both paths collect auto-mapped
 * subcategories and then replace the category's subcategory overrides.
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
    internal sealed class RuntimeCategoryOptionSetUSR : RuntimeCategoryOptionSet
    {
        internal RuntimeCategoryOptionSetUSR(IUserCategory cat) : base(cat)
        {
        }

        public override RuntimeCategoryType Type => RuntimeCategoryType.USR;

        /// <summary>
        /// Overrides the base so that rule-driven additions are allowed for this type.
        /// </summary>
        public override bool AllowAddByRule => true;

        protected override IEnumerable<ISelection> ImportOptionsImpl(ICompatEngine engine, RuntimeListCacheItemBase src, ImportOptionMode mode, RuntimeCategoryAutoMapProps autoMaps)
        {
            var appliedSelections = new List<ISelection>();
            // Subset mode with an empty category has nothing to match against, so it returns
            // before any subcategory override is applied.
            if (mode == ImportOptionMode.Subset && !Category.HasSelections)
                return appliedSelections;

            var origCatOptions = Category.EnumSelections().ToArray();
            var subCatsApplied = new List<SubCategory>();
            var subCatAppliedNbr = 0;

            if (mode == ImportOptionMode.Normal)
            {
                //load options from source using same crossreference logic used by Db List Types (original MPC)
                var optionsRefd = CrossReferenceOptions(src, origCatOptions);

                foreach (var optionItem in optionsRefd)
                {
                    var optValue = optionItem.OptionId;
                    string subCatID;

                    var opt = optionItem.Selection;

                    // Missing selections are flagged here but, unlike in the REQ and SUG sets, are
                    // still added to the returned list below with their current subcategory.
                    if (optionItem.IsMissing)
                    {
                        opt.RuntimeOptionExists = false;
                        subCatID = opt.SubCategory.Id;
                    }
                    else
                    {
                        opt.RuntimeOptionExists = true;

                        // Only matched selections take the auto-mapped subcategory and property
                        // overrides.
                        subCatID = autoMaps.GetSubCatID(optValue);
                        opt.UpdateRuntimeProperties(GetPropertyOverrides(optValue, autoMaps));
                    }

                    appliedSelections.Add(opt);

                    //save unique subcategory in list to apply as overrides
                    if (!string.IsNullOrEmpty(subCatID))
                        subCatsApplied.Add(new SubCategory(++subCatAppliedNbr, subCatID, subCatID));
                }
            }
            else
            {
                //populate options by matching options from source by original order until out of source options
                var optionsRefd = InterleaveOptions(src, origCatOptions, MissingSelectionBehavior.Ignore);

                // Subset mode with existing selections also reaches this path. Unmatched
                // selections are ignored rather than flagged, and an existing reference with a
                // null Selection is skipped.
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
            }

            // Runs on both paths, so the category's subcategories are replaced even when nothing
            // was collected.
            Category.OverrideSubCategories(
                subCatsApplied.Distinct(x => x.Id));

            return appliedSelections;
        }
    }
}
