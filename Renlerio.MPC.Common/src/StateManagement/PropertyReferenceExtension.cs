/*
 * Formats a property reference as [category.property], giving [.property] when CategoryKey is
 * null.
 */
using Renlerio.CalcEngine;

namespace Renlerio.MPC.Common.StateManagement
{
    internal static class PropertyReferenceExtension
    {
        #region [ Methods ]

        public static string ToPropCode(this PropertyReference propRef)
        {
            return string.Concat("[", (propRef.CategoryKey ?? string.Empty), ".", propRef.PropertyKey, "]");
        }

        #endregion // Methods
    }
}
