namespace Renlerio.MPC.Common.Integration.MSNav.Configuration
{
    /// <summary>
    /// Diagnostics levels of the NAV settings' DiagLog entries (written when the configured
    /// diagnostics level, 0 = off … 3, is at least the level given).
    /// </summary>
    internal static class DiagCategory
    {
        /// <summary> Per-item detail: each settings element read and each object built from it. </summary>
        public const int Item = 2;

        /// <summary> Results worth attention as soon as diagnostics are on (the settings read). </summary>
        public const int Attention = 1;
    }
}
