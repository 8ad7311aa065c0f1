/*
 * Reads a property value from the current sheet, either for the current category's selection at a
 * column or for another category. The arguments are current category, column, target category and
 * property; an empty target category means the current one. A cross-category lookup discards the
 * column and uses the first selection. "MPC" selects a system property, "LongDescription" reads
 * the selection's description directly, and static properties come from a fixed column. Unknown
 * categories or properties give #NAME?. The function is marked volatile.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

using System;
using System.Linq;

namespace Renlerio.MPC.Common.CustomFunctions
{
    /// <summary>PropValue( curCatOpt, col, catOpt, prop )</summary>
    public sealed class PropValue : CustomFunctionBase
    {
        public override int MinArgs => 4;

        public override int MaxArgs => 4;

        public override string Name => "PropValue";

        public override bool IsVolatile => true;

        public override object Evaluate(object[] args)
        {
            var curCatOpt = args[0].ToString();
            var col = Convert.ToInt32(args[1]);
            var catOpt = args[2].ToString();
            var prop = args[3].ToString();
            // With both the target category and the property empty, the result is an empty string,
            // returned before the timer starts.
            if (string.IsNullOrEmpty(catOpt) && string.IsNullOrEmpty(prop))
                return string.Empty;

            using (CustomFunctionHelper.GetTimer(this))
            {
                // A target category equal to the current one keeps the given column. Any other
                // target sets col to -1, which selects the first selection below.
                if (string.IsNullOrEmpty(catOpt) || curCatOpt.AreEqual(catOpt))
                {
                    catOpt = curCatOpt;
                }
                else
                {
                    // user is supposed to supply option for cross-referencing property in *different* category
                    col = -1;
                }

                object result;
                if (catOpt.IsEqualTo("MPC"))
                {
                    SystemProperty sysProp;
                    // An unknown system property name gives #NAME?. For example, "MPC" with a
                    // property that matches no SystemProperty name yields the error value.
                    result = Enum.TryParse(prop, ignoreCase: true, out sysProp)
                        ? Fps.GetSystemProperty(sysProp)
                        : PropSheetCalcError.Name;
                }
                else
                {
                    var cat = Fps.Engine.CategoryOptionInfo.GetCategoryById(catOpt);
                    if (cat == null)
                    {
                        result = PropSheetCalcError.Name;
                    }
                    else
                    {
                        if (prop.IsEqualTo("LongDescription"))
                        {
                            // This returns directly and skips the empty-string fallback, so it
                            // gives null when no selection has that column.
                            var selection = (-1 == col) ? cat.FirstSelection() : cat.EnumSelections().FirstOrDefault(s => s.Col == col);
                            return selection?.LongDescription;
                        }

                        var userProp = cat.GetProperty(prop);
                        if (userProp == null)
                        {
                            result = PropSheetCalcError.Name;
                        }
                        else
                        {
                            // Static properties are read from column 3 of the sheet; others come
                            // from the selection at the current column, or the first selection.
                            if (userProp.IsStatic)
                            {
                                result = Fps.GetPropValue(userProp.Row, 3);
                            }
                            else
                            {
                                // With col -1 the first selection is used; otherwise the selection
                                // whose Col equals col. If none matches, the result is null, which
                                // becomes an empty string.
                                var sel = (-1 == col) ? cat.FirstSelection() : cat.EnumSelections().FirstOrDefault(s => s.Col == col);
                                result = sel?.GetPropValue(Fps, userProp.Row);
                            }
                        }
                    }
                }

                // Null results become an empty string. Error values such as #NAME? pass through
                // unchanged.
                return result ?? string.Empty;
            }
        }
    }
}
