// Stands for FarPoint.Web.Spread.FormulaUtil: formula helpers; the product names only its
// FormulaValueList (in a using alias of SeriesCompiler).
using System.Collections.Generic;

namespace FarPoint.Web.Spread
{
    public static class FormulaUtil
    {
        /// <summary>The values a formula yields, in order (one per cell of an array result).</summary>
        public class FormulaValueList : List<object>
        {
        }
    }
}
