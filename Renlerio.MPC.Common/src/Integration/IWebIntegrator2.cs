using Renlerio.Common.DataAccess;
using Renlerio.Common.Security;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Defines web API integartion for Replicator. This extends <see cref="IBasicIntegration"/> with
    /// methods to load and save the configuration in context and move data between databases.
    /// </summary>
    public interface IWebIntegrator2 : IWebIntegratorBase
    {
        /// <summary>
        /// Same context handshake as IWebIntegrator, but access is returned as UserAccess.
        /// </summary>
        string AcquireXmlContext();

        /// <summary>
        /// Data context.
        /// </summary>
        DataContext AcquireDataContext();

        /// <summary>
        /// Loads configuration XML.
        /// </summary>
        string LoadConfiguration();

        /// <summary>
        /// Saves XML using the save context.
        /// </summary>
        bool SaveConfiguration(string xmlConfiguration, SaveContext saveContext);

        /// <summary>
        /// Replaces GetAccessLevel from IWebIntegrator.
        /// </summary>
        UserAccess GetUserAccess();
    }
}
