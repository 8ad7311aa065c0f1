namespace Renlerio.MSNav.Core
{
    /// <summary>
    /// Constants for Configurator_Global_Settings Dynamics NAV Table Global Setting Names
    /// </summary>
    public static class GlobalSettings
    {
        /// <summary>
        /// Keys of rows in the Configurator_Global_Settings table; the values are case sensitive.
        /// </summary>
        public const string ConfiguratorBaseUrl = "configuratorBaseUrl";

        public const string InstalledSchemaVersion = "installedSchemaVersion";
    }
}
