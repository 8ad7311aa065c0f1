using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Common.Integration.MSNav;
using System;
using System.IO;
using System.Xml.XPath;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.MPC.Common.Integration.Salesforce;

namespace Renlerio.MPC.Common.Integration {
	public abstract class ConfigSettingsReaderBase {
		private readonly XPathNavigator _nav;
		private readonly string _configFilePath;

		/// <summary>
		/// Resolves the integration config settings reader with the given host integration type.
		/// </summary>
		/// <param name="rootRenlerioPath">The root path for the Renlerio legacy mpc solution.</param>
		/// <param name="integrationType">The host integration type.</param>
		/// <returns>The integration config settings reader.</returns>
		public static ConfigSettingsReaderBase GetSettingsReader(string rootRenlerioPath, HostIntegrationType integrationType) {
			// None, or any type without a case below, yields null and no reader.
			if(integrationType == HostIntegrationType.None) return null;
			var configNode = getConfigSettingsNavigator(rootRenlerioPath, integrationType, out var configPath);
			switch(integrationType) {
				case HostIntegrationType.MSCrm:
					return new MSCrmConfigSettingsReader(configPath, configNode);
				case HostIntegrationType.MSNav:
					return new MSNavConfigSettingsReader(configPath, configNode);
				case HostIntegrationType.MSAx:
					return new MSAxConfigSettingsReader(configPath, configNode);
				case HostIntegrationType.NetSuite:
					return new NetSuiteConfigSettingsReader(configPath, configNode);
                case HostIntegrationType.Salesforce:
                    return new SalesforceConfigSettingsReader(configPath, configNode);
            }
			return null;
		}

        /// <summary>
        /// Resolve the path to the root that contains the web.config.  There are 2 possibles roots..
        /// "SomeWherePath\ConfiguratorServices\Config" and "SomeWherePath\ConfiguratorServices"
        /// This mucking function takes the pure root path and resolves the correct root for you.
        ///
        /// Returns null if the web.config can not be found.
        /// </summary>
        /// <param name="rootRenlerioPath">The root path for the Renlerio legacy mpc solution.</param>
        public static string ResolveWebConfigPath(string rootRenlerioPath)
        {
            // A null root is treated as empty, so the search falls back to the working directory.
            rootRenlerioPath = Environment.ExpandEnvironmentVariables(rootRenlerioPath ?? string.Empty);

            var configPath = Path.Combine(rootRenlerioPath, "web.config");


            if(!File.Exists(configPath))
            {
                // Handles the case where the given root is a subfolder of the site, as in the
                // Config layout.
                configPath = Path.Combine(rootRenlerioPath, @"..\web.config");
            }

            // Returns the folder, not the file: for "C:\site\web.config" this gives "C:\site".
            // With the "..\" form the folder keeps the ".." segment.
            return !File.Exists(configPath) ? null : configPath.Substring(0, configPath.LastIndexOf('\\'));
        }

		protected ConfigSettingsReaderBase(string configFilePath, XPathNavigator nav) {
			this._configFilePath = configFilePath;
			this._nav = nav;
		}

        /// <summary>
        /// Convenience function to resolve just the integration type directly.
        /// Used by the order processor services since each server may point to a different
        /// wwwroot.
        /// </summary>
        /// <param name="webPath"></param>
        /// <returns></returns>
		public static string GetIntegrationTypeName(string webPath)
		{
            string result = null;
			try
			{
                var webConfigRoot = ResolveWebConfigPath(webPath);
				if (webConfigRoot != null)
				{
					var configFile = XmlCommon.GetNavigatorFromFile(Path.Combine(webConfigRoot, "web.config"));
					result = XmlCommon.GetNodeValue(configFile, "//configuration/Renlerio/webIntegration/integrator", null);
				}
				
			}
			catch (Exception) {
				//most nav stuff runs thru here on other instances!!!!!
			}
			return result;
		}

		
		private static XPathNavigator getConfigSettingsNavigator(string webPath, HostIntegrationType integrationType, out string configPath)
        {
            configPath = ResolveWebConfigPath(webPath);
			XPathNavigator node = null;
			if (configPath != null) {
				try {
					var config = XmlCommon.GetNavigatorFromFile(Path.Combine(configPath, "web.config"));
					if (HostIntegrationType.MSCrm == integrationType) {
						// The newer element name wins; the older mscrm30 name is used only when
						// the newer one is absent.
						node = (config.SelectSingleNode("//configuration/Renlerio/mscrmIntegratorSettings") ??
							config.SelectSingleNode("//configuration/Renlerio/mscrm30IntegratorSettings"));
					} else if (HostIntegrationType.MSNav == integrationType) {
						node = config.SelectSingleNode("//configuration/Renlerio/msnavIntegratorSettings");
					} else if (HostIntegrationType.MSAx == integrationType) {
						node = config.SelectSingleNode("//configuration/Renlerio/msaxIntegratorSettings");
					} else if (HostIntegrationType.NetSuite == integrationType) {
						node = config.SelectSingleNode("//configuration/Renlerio/netSuiteIntegratorSettings");
					} else if (HostIntegrationType.Salesforce == integrationType) {
						node = config.SelectSingleNode("//configuration/Renlerio/salesforceIntegratorSettings");
					}


				} catch (Exception) { }
			}
			return node;
		}

		protected XPathNavigator XmlNav {
			get { return _nav; }
		}

		public bool HasSettings {
			get { return _nav != null; }
		}

		public string ConfigFilePath {
			get { return _configFilePath; }
		}
	}
}
