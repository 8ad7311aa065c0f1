/*
 * Spreadsheet function that reads a property from the parent configuration, taking a category id
 * and a property id from its second and third arguments. It locates the parent selection through
 * the engine's graph, resolves the property in the parent's sheet, and marks any returned
 * reference as external, tagged with the parent's SalesCode row. An unresolved category or
 * property logs a warning and yields a Name error, and a root configuration yields NotAvailable.
 */
using System;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.PropSheetAbstractions;
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal sealed class ParentReference : CustomFunctionBase
    {
        public override int MinArgs => 3;
        public override int MaxArgs => 3;
        public override string Name => nameof(ParentReference);

        private void unresolvedReference(CompatEngine parentEngine, string catId, string propId)
        {
            // The message goes to WriteWarningIf as a delegate rather than a built string, leaving
            // the composing of the text to that call.
            Func<string> fn = () =>
                $"Unresolved reference in ParentReference(): {catId}.{propId}\r\n" +
                "Parent configuration for series " + (parentEngine.SeriesId ?? "EMPTY") + " / model " + (parentEngine.ModelId ?? "EMPTY") + " " +
                "does not contain the specified Category.Property designation.";

            Log.WriteWarningIf(1, fn);
        }

        public override object Evaluate(object[] args)
        {
            var arg_0 = args[1].ToString();
            var arg_1 = args[2].ToString();

            var cengine = Fps.Engine;
            if (cengine.IsRootConfig)
            {
                return PropSheetCalcError.NotAvailable;
            }

            object ret;
            var markBelow = cengine.Graph.GetParentSelection(cengine);
            var pEngine = markBelow.Category.CompatEngine;
            var parentCalc = pEngine.Fps;

            // A category argument of "MPC" is refused with a Name error.
            if (arg_0.AreEqual("MPC"))
            {
                ret = PropSheetCalcError.Name;
            }

            //dealing with same category that Property is referencing
            else if ((markBelow.Category.Id == arg_0 || string.IsNullOrEmpty(arg_0)))
            {
                // An empty category, or the parent selection's own category id, reads the
                // property's row at the parent selection's column.
                var up = markBelow.Category.GetProperty(arg_1);
                if (up == null)
                {
                    unresolvedReference(pEngine, markBelow.Category.Id, arg_1);
                    ret = PropSheetCalcError.Name;
                }
                else
                {
                    ret = parentCalc.GetPropReference(up.Row, markBelow.Col) ?? PropSheetCalcError.Name;
                }
            }
            //dealing with cat.prop ids
            else
            {
                var pCat = pEngine.CategoryOptionInfo.GetCategoryById(arg_0);
                if (pCat == null)
                {
                    unresolvedReference(pEngine, arg_0, arg_1);
                    ret = PropSheetCalcError.Name;
                }
                else
                {
                    var up = pCat.GetProperty(arg_1);
                    if (up == null)
                    {
                        unresolvedReference(pEngine, arg_0, arg_1);
                        ret = PropSheetCalcError.Name;
                    }
                    else
                    {
                        var cpCode = PropSheet.PropCode(arg_0, arg_1);
                        var cpRow = up.Row;

                        // When the parent category has more than one selection, the property is
                        // first registered as a reference spanning the category's column range.
                        // The flag on the row limits this to once per row.
                        if (pCat.SelCount > 1 && !parentCalc.HasFlag(cpRow, 4194304L))
                        {
                            parentCalc.AddFlag(cpRow, 4194304L);
                            var colRange = pCat.CalcCellRange();
                            var referenceCode = PropSheetUtil.MakeCellRef(cpRow, colRange.Item1, colRange.Item2);
                            parentCalc.AddPropRef(cpCode, referenceCode);
                        }

                        // Looks the reference up by its category.property code; a missing one
                        // becomes a Name error.
                        ret = parentCalc.GetPropReference(cpCode) ?? PropSheetCalcError.Name;
                    }
                }
            }

            if (ret is ICalcReference reference)
            {
                reference.IsExternal = true;
                // The SalesCode row is looked up with the category argument as given.
                reference.Info = new ExternalCalcReferenceInfo { ParentSalesCodeRow = parentCalc.GetCellRow(arg_0, "SalesCode") };
            }

            return ret;
        }
    }
}
