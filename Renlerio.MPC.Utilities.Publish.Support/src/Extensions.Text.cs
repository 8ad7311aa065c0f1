using System;
using Renlerio.TableDesigner.Support.Model;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    /// <summary>
    /// The text helpers of Extensions, apart from the integration conversions so that the
    /// manifest and the publish constants build without the ERP identifier types.
    /// </summary>
    internal static partial class Extensions
    {
        /// <summary>
        /// Returns defaultValue for null, empty or non-numeric input, and for values outside the
        /// Int32 range. It never throws.
        /// </summary>
        public static int SafeParse(this string s, Int32 defaultValue)
        {
            Int32 i;
            if (!Int32.TryParse(s, out i)) return defaultValue;
            return i;
        }
        
        public static string PublisherDisplayTableType(this ConfigTableType tableType)
        {
            // Only Lookup gets a friendly name. Other types use their enum name, and
            // PublishConstants builds archive prefixes from this text.
            return tableType == ConfigTableType.Lookup ? "Lookup Table" : tableType.ToString();
        }
    }
}
