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
        /// The specific cultures (country/region cultures, each with its own number and currency format).
        /// </summary>
        public static IEnumerable<CultureInfo> Cultures => CultureInfo.GetCultures(CultureTypes.SpecificCultures);

        /// <summary>
        /// The country/region of each specific culture.
        /// </summary>
        public static IEnumerable<RegionInfo> Regions => Cultures.Select(c => new RegionInfo(c.Name));
    }
}
