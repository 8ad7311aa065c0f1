using System;

namespace Renlerio.Common.Configuration.Settings
{
    ///<summary>
    /// Global settings availalbe only to the Web Design Center
    ///</summary>
    public sealed class WebConfigGlobalSettings : GlobalSettingsBase
    {
        internal const string DefaultFallbackTheme = "Dynamics365";

        /// <summary>
        /// A null theme falls back to DefaultFallbackTheme. StartDate is taken in UTC when the
        /// instance is built.
        /// </summary>
        public WebConfigGlobalSettings(string defaultTheme)
        {
            StartDate = DateTime.UtcNow;
            DefaultTheme = defaultTheme ?? DefaultFallbackTheme;
        }

        public DateTime StartDate { get; }

        public string DefaultTheme { get; }
    }

}
