using Renlerio.Common.DataAccess;
using Renlerio.Common.Security;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Defines web API integartion for Replicator. This extends <see cref="IBasicIntegration"/> with
    /// methods to load and save the configuration in context and move data between databases.
    /// </summary>
    public interface IWebIntegrator : IWebIntegratorBase
    {
        /// <summary>
        /// XML context string that is passed back on later calls.
        /// </summary>
        string AcquireXmlContext();

        /// <summary>
        /// Data context for moving data between databases.
        /// </summary>
        DataContext AcquireDataContext();

        /// <summary>
        /// Loads the configuration XML for the context.
        /// </summary>
        string LoadConfiguration();

        /// <summary>
        /// Saves the configuration from the engine into external host. This extends <see cref="IBasicIntegration.SaveConfigurationXml"/>
        /// with the notion of saving the configuration to initiate a save. The existing <see cref="IBasicIntegration.SaveConfigurationXml"/>
        /// remains because it's used to save a configuration out of context. This is different observed behavior in older versions where 
        /// <see cref="IBasicIntegration.SaveConfigurationXml"/> would only be called for save configuration. The behavior previously built
        /// up a configuration snapshot and would send it off to be saved, regardless of what XML content was passed. With the changes,
        /// <see cref="SaveConfiguration"/> will need to internally build the XML context based on the parameters (XML and
        /// <see cref="SaveContext"/>) to save the configuration.
        /// </summary>
        /// <param name="xmlConfiguration">The configuration as XML.</param>
        /// <param name="saveContext">A parameter for context when building the XML and indicating the <see cref="SaveType"/>.</param>
        /// <returns></returns>
        bool SaveConfiguration(string xmlConfiguration, SaveContext saveContext);

        /// <summary>
        /// The user's access level.
        /// </summary>
        AccessLevel GetAccessLevel();
    }
}
