using Renlerio.Common.Security;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Defines functionality for a simple integration with an external system.
    /// </summary>
    public interface IBasicIntegration
    {
        /// <summary>
        /// Access rights of the user for the host record.
        /// </summary>
        UserAccess GetUserAccess();

        /// <summary>
        /// Configuration XML held by the host.
        /// </summary>
        string GetConfigurationXml();

        /// <summary>
        /// The result reports whether the save succeeded.
        /// </summary>
        bool SaveConfigurationXml(string xml);
    }
}
