using System.Globalization;

namespace Renlerio.Core.Utility.Globalization
{
    /// <summary>
    /// Cultures the product formats with when no user culture applies.
    /// </summary>
    public static class CultureUtil
    {
        /// <summary>
        /// The culture of stored and diagnostic number text: en-US, read-only.
        /// </summary>
        public static readonly CultureInfo DefaultCulture = CultureInfo.GetCultureInfo("en-US");
    }
}
