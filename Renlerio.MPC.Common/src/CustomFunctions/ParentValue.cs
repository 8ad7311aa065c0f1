/*
 * Reads a property value from the parent configuration of the current sheet's engine. A root
 * configuration has no parent and gives #N/A or the default. The parent selection comes from the
 * engine graph. The value is a system property for category "MPC"; is read at the parent
 * selection's own column when the category matches it or is empty; and otherwise is looked up by
 * property code on the parent's sheet. An optional fourth argument replaces every error result,
 * and unresolved names are logged.
 */
using System;

using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal sealed class ParentValue : CustomFunctionBase
    {
        public override int MinArgs
        {
            get { return 3; }
        }

        public override int MaxArgs
        {
            get { return 4; }
        }

        public override string Name
        {
            get { return "ParentValue"; }
        }

        public override object Evaluate(object[] args)
        {
            // args[0] is not read. args[1] is the category id and args[2] the property id.
            string baseCatId = args[1].ToString();
            string propId = args[2].ToString();
            // With four arguments every fallback returns args[3]. For example, ParentValue(x, "C",
            // "P", 0) returns 0 in a root configuration instead of #N/A.
            object defaultValue(object baseError) => args.Length >= 4 ? args[3] : baseError;

            var parentEngine = Fps.Engine;
            if (parentEngine.IsRootConfig)
                return defaultValue(PropSheetCalcError.NotAvailable);


            object result;
            // The parent's sheet is reached through the engine that owns the parent selection's
            // category.
            var parentSelection = parentEngine.Graph.GetParentSelection(parentEngine);
            var configParent = parentSelection.Category.CompatEngine;
            var parentPropSheetCalc = configParent.Fps;

            if (baseCatId.AreEqual("MPC"))
            {
                SystemProperty sysProp;
                if (Enum.TryParse(propId, ignoreCase: true, out sysProp))
                {
                    result = parentPropSheetCalc.GetSystemProperty(sysProp);
                }
                else
                {
                    unresolvedReference(configParent, baseCatId, propId);
                    result = defaultValue(PropSheetCalcError.Name);
                }
            }
            else if ((parentSelection.Category.Id == baseCatId) || string.IsNullOrEmpty(baseCatId))
            {
                // With the parent selection's own category or an empty id, the value is read at
                // that property's row and the parent selection's column. It therefore reflects the
                // specific selection this configuration hangs from.
                var userProp = parentSelection.Category.GetProperty(propId);
                if (userProp == null)
                {
                    unresolvedReference(configParent, parentSelection.Category.Id, propId);
                    result = defaultValue(PropSheetCalcError.Name);
                }
                else
                {
                    // Child and parent configurator categories must be present in same order, or this may produce incorrect results.
                    result = parentPropSheetCalc.GetPropValue(userProp.Row, parentSelection.Col) ?? string.Empty;
                }
            }
            else
            {
                // Any other category is resolved in the parent's category info and read by
                // property code, not by column.
                var parentCat = configParent.CategoryOptionInfo.GetCategoryById(baseCatId);
                if (parentCat == null)
                {
                    unresolvedReference(configParent, baseCatId, propId);
                    result = defaultValue(PropSheetCalcError.Name);
                }
                else
                {
                    var parentProp = parentCat.GetProperty(propId);
                    if (parentProp == null)
                    {
                        unresolvedReference(configParent, baseCatId, propId);
                        result = defaultValue(PropSheetCalcError.Name);
                    }
                    else
                    {
                        result = parentPropSheetCalc.GetPropValue(PropSheet.PropCode(baseCatId, propId)) ?? string.Empty;
                    }
                }
            }

            return result;
        }

        private void unresolvedReference(CompatEngine parentEngine, string catId, string propId)
        {
            // A null series or model id prints as "EMPTY". The message goes out as a level-1
            // warning through a delegate.
            var message = $"Unresolved reference in ParentValue(): {catId}.{propId}{Environment.NewLine}Parent configuration for series {parentEngine.SeriesId ?? "EMPTY"} / model {parentEngine.ModelId ?? "EMPTY"} does not contain the specified Category.Property designation.";
            Log.WriteWarningIf(1, () => message);
        }
    }
}
