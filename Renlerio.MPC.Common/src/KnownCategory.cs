namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Provides the names of categories with a special meaning.
    /// </summary>
    public static class KnownCategory
    {
        /// <summary>
        /// These names are matched exactly as written, upper case included.
        /// </summary>
        public const string AllCategories = "ALL_CATEGORIES";
        public const string All = "All";
        public const string MPC = "MPC";
    }
}
