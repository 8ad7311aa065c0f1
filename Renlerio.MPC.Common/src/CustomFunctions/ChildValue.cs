/*
 * Reads a property value from the child configuration attached to a configurable selection on the
 * current sheet. The selection is found by category id and sheet column. Its ChildEngine's sheet
 * is then asked for a system property when the property category is "MPC", or otherwise for a user
 * property by category and property id. An optional sixth argument replaces every error result.
 * Names that do not resolve are logged as warnings through unresolvedReference.
 */
using System;

using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal sealed class ChildValue : CustomFunctionBase
    {
        public override int MinArgs
        {
            get { return 5; }
        }

        public override int MaxArgs
        {
            get { return 6; }
        }

        public override string Name
        {
            get { return "ChildValue"; }
        }

        public override object Evaluate(object[] args)
        {
            // args[0] is not read. args[1] through args[4] are the category id, column, property
            // category id and property id.
            string catId = args[1].ToString();
            int col = Convert.ToInt32(args[2]);
            string propCatId = args[3].ToString();
            string propId = args[4].ToString();
            // With six arguments every fallback returns args[5]; otherwise the error passed in is
            // used. For example, ChildValue(x, "C", 2, "P", "Q", "n/a") returns "n/a" when column
            // 2 of category C holds no configurable selection.
            object defaultValue(object baseError) => args.Length >= 6 ? args[5] : baseError;

            var cat = Fps.Engine.CategoryOptionInfo.GetCategoryById(catId);
            var sel = cat?.Selections.GetByPropSheetColumnIndex(col) as ConfigurableSelection;
            if (sel == null) return defaultValue(PropSheetCalcError.NotAvailable);

            // When the selection has no child engine or no child sheet, the result is the sixth
            // argument or an empty string, not an error.
            var result = defaultValue(string.Empty);
            var childEngine = sel.ChildEngine;
            var childPropSheetCalc = childEngine?.Fps;
            if (childPropSheetCalc != null)
            {
                // This only works if child configuration has "next-to-last selection".  Only exception is if child is a ranged group,
                // then the parent col is p-1 because of anchor selection that MPC includes in first column.

                if (propCatId.AreEqual("MPC"))
                {
                    SystemProperty sysProp;
                    // The property id is matched to a SystemProperty name ignoring case. An
                    // unknown name logs a warning and gives #NAME? or the sixth argument.
                    if (Enum.TryParse(propId, ignoreCase: true, out sysProp))
                    {
                        result = childPropSheetCalc.GetSystemProperty(sysProp);
                    }
                    else
                    {
                        unresolvedReference(childEngine, propCatId, propId);
                        result = defaultValue(PropSheetCalcError.Name);
                    }
                }
                else
                {
                    // The category and the property are checked against the child engine's
                    // category info, not the parent's.
                    var childCat = childEngine.CategoryOptionInfo.GetCategoryById(propCatId);
                    if (childCat == null)
                    {
                        unresolvedReference(childEngine, propCatId, propId);
                        result = defaultValue(PropSheetCalcError.Name);
                    }
                    else
                    {
                        var childProp = childCat.GetProperty(propId);
                        if (childProp == null)
                        {
                            unresolvedReference(childEngine, propCatId, propId);
                            result = defaultValue(PropSheetCalcError.Name);
                        }
                        else
                        {
                            // Child and parent configurator categories must be present in same order, or this may produce incorrect results.
                            result = childPropSheetCalc.GetPropValue(PropSheet.PropCode(propCatId, propId)) ?? string.Empty;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The message is built eagerly but written through a delegate at warning level 1. A null
        /// series or model id prints as "EMPTY".
        /// </summary>
        private void unresolvedReference(CompatEngine childEngine, string catId, string propId)
        {
            var message = $"Unresolved reference in ChildValue(): {catId}.{propId}{Environment.NewLine}Child configuration for series {childEngine.SeriesId ?? "EMPTY"} / model {childEngine.ModelId ?? "EMPTY"} does not contain the specified Category.Property designation.";
            Log.WriteWarningIf(1, () => message);
        }
    }
}
