using System.Collections.Generic;
using System.Globalization;
using System.Linq;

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

        /// <summary>
        /// True when the name is that of a culture this machine knows (a language or a language and
        /// region); false for null, empty, the invariant culture and names no culture has.
        /// </summary>
        public static bool IsSupportedCulture(string cultureName)
        {
            if (string.IsNullOrWhiteSpace(cultureName)) return false;
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                if (culture.Name.Length > 0 && string.Equals(culture.Name, cultureName, System.StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The specific cultures (country/region cultures, each with its own number and currency format).
        /// </summary>
        public static IEnumerable<CultureInfo> Cultures => CultureInfo.GetCultures(CultureTypes.SpecificCultures);

        /// <summary>
        /// The country/region of each specific culture.
        /// </summary>
        public static IEnumerable<RegionInfo> Regions => Cultures.Select(c => new RegionInfo(c.Name));
    }
}
