using System.Collections.Generic;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// This is the settings bag that will be passed in via the ConfigSettingsInstaller.
    /// The configurator will use this to auto- populate newly create target sites with
    /// values that this class holds.
    /// </summary>
    public class TargetSiteTemplate
    {
        /// <summary>
        /// This property is ignored and no longer used
        /// </summary>
        public bool UsePublisherService { get; set; }

        /// <summary>
        /// This is the location that the InstallPublisherTool method installed the Publisher Tool.
        /// This is also only used by the ConfigSettingsInstaller
        /// </summary>
        public string DatabaseServer { get; set; }

        /// <summary>
        /// The name of the eCommerce database that contains the structure and the eConfigurator database schema
        /// </summary>
        public string DatabaseName { get; set; }

        /// <summary>
        /// The database login needed to connect to the SQL server
        /// </summary>
        public string DatabaseUserName { get; set; }

        /// <summary>
        /// The database password needed to connect to the SQL server.
        /// </summary>
        public string DatabasePassword { get; set; }

        /// <summary>
        /// This is where the eConfigurator was installed. This should be the place were the web.config file for the eConfigurators lives
        /// </summary>
        public string ConfiguratorRootPath { get; set; }

        /// <summary>
        /// A list of email accounts that will recieve notification about the integration.
        /// </summary>
        public IList<string> NotificationRecipients { get; set; }

        /// <summary>
        /// The url of the SQL service handler that handles eConfigurator requests.
        /// </summary>
        public string PublisherServiceUrl { get; set; }
    }
}
