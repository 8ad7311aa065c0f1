namespace Renlerio.Common.Core
{
    /// <summary>
    /// Process-wide mode of Azure AD token acquisition: a native (desktop) application may prompt the
    /// user interactively; the web configurator sets it to false at startup, so tokens come only from
    /// the credentials it is given.
    /// </summary>
    public static class AzureAuthTokenHelper
    {
        public static bool IsNativeApplication { get; set; } = true;
    }
}
