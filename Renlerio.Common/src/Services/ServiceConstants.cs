namespace Renlerio.Common.Services
{
    /// <summary>
    /// Services namespace / assembly level constants.
    /// </summary>
    public static class ServiceConstants
    {
        /// <summary> Root namespace for Renlerio web services </summary>
        public const string RootNamespace = "http://services.renlerio.com";
    }
}
