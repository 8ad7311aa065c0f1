/*
 * Holds the connection settings for the integrated web service, read once from a configuration
 * node and then exposed through read-only properties. The constructor reads each child element
 * with a fallback from Constants, converts the text into enums and a version, and stores
 * everything in one NavIdentifier that every property reads from. Callers that need an identifier
 * of their own get a clone with a company attached from GetNavIdentifier. NavOAuthParams bundles
 * an OAuth client id with authority and resource URIs that start at the class defaults.
 */
using System;
using System.Xml.XPath;

using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;

using Renlerio.MPC.Common.Integration.ConfigObjects;

namespace Renlerio.MPC.Common.Integration.MSNav
{
	public class NavOAuthParams
	{
		public const string DefaultAuthorityUri = "https://login.microsoftonline.com/common";
		public const string DefaultResourceUri = "https://api.businesscentral.dynamics.com";

		public string ClientId { get; }
		public string AuthorityUri { get; set; } = DefaultAuthorityUri;
		public string ResourceUri { get; set; } = DefaultResourceUri;

		public NavOAuthParams(string oauthClientId)
		{
			// The client id is required and null throws; both URIs may still be replaced after
			// construction.
			ClientId = oauthClientId ?? throw new ArgumentNullException(nameof(oauthClientId));
		}
	}


	public class MSNavConfigSettingsReader : ConfigSettingsReaderBase
	{
		private readonly NavIdentifier _navId;
		private readonly String _configuratorUrl;

		internal MSNavConfigSettingsReader(string configPath, XPathNavigator nav)
			: base(configPath, nav)
		{
			// With no configuration node, the reader uses an identifier from the parameterless
			// constructor and ConfiguratorUrl stays null.
			if (nav != null)
			{
				//  <cfgRootUrl>
				string cfgRootUrl = XmlCommon.GetNodeValue(nav, "cfgRootUrl", null);
				_configuratorUrl = cfgRootUrl;
				//  <navVersion>
				string navVersionStr = XmlCommon.GetNodeValue(nav, "navVersion", "NAV 2013");
				//  <serverInstance>
				string srvInstance = XmlCommon.GetNodeValue(nav, "serverInstance", Constants.DefaultServerInstance);
				//  <webServiceServer>
				string wsServer = XmlCommon.GetNodeValue(nav, "webServiceServer", Constants.DefaultWebServiceServer);
				//  <webServicePort>
				int wsPort = XmlCommon.GetNodeValue(nav, "webServicePort", Constants.DefaultWebServicePort);
				//  <webServiceSSLEnabled>
				bool wsSslEnabled = XmlCommon.GetNodeValue(nav, "webServiceSSLEnabled", Constants.DefaultWebServiceSSLEnabled);
				//  <useNtlmOnly>
				bool useNtlmOnly = XmlCommon.GetNodeValue(nav, "useNtlmOnly", Constants.DefaultUseNtlmOnly);
				//  <authType>
				string authTypeStr = XmlCommon.GetNodeValue(nav, "authType", Constants.DefaultAuthTypeStr);
				//  <extensionModel>
				string extensionModelStr = XmlCommon.GetNodeValue(nav, "extensionModel", Constants.DefaultExtensionModelStr);

				// The text is converted with Windows as the fallback argument, and with Fob on the
				// next line, matching the string defaults read above.
				NavAuthType authType = authTypeStr.ToEnumValue(NavAuthType.Windows);
				NavExtensionModel extensionModel = extensionModelStr.ToEnumValue(NavExtensionModel.Fob);

				MSNavVersion navVersion = NavIdentifier.GetNavVersionFromString(navVersionStr);

				// Authority and resource have no default here, so null is handed to NavIdentifier
				// when those elements are absent.
				string oauthClientId = XmlCommon.GetNodeValue(nav, "oauth_ClientId", Constants.BcOAuthClientId);
				string oauthAuthorityUri = XmlCommon.GetNodeValue(nav, "oauth_AuthUri", null);
				string oauthResourceUri = XmlCommon.GetNodeValue(nav, "oauth_ResourceUri", null);

				_navId = new NavIdentifier(navVersion, srvInstance, wsServer, wsPort, wsSslEnabled, useNtlmOnly,
					null, oauthClientId, oauthAuthorityUri, oauthResourceUri) {
						
						AuthType = authType,
						ExtensionModel = extensionModel
				};
			}
			else
			{
				_navId = new NavIdentifier();
			}
		}

		public NavIdentifier GetNavIdentifier(NavCompanyIdentifier company)
		{
			// Company is set on the clone rather than on _navId, so the reader's stored identifier
			// keeps no company from this call; a null company stays null.
			var ret = _navId.Clone();
			ret.Company = company?.Clone();
			return ret;
		}

		public MSNavVersion NavVersion { get { return _navId.NavVersion; } }
		/// <summary>
		/// Computed by the identifier on each read rather than stored by the reader.
		/// </summary>
		public string NavRootWebServiceUrl { get { return _navId.GetRootWebServiceUrl(); } }
		public string ServerInstance { get { return _navId.ServerInstance; } }
		public string WebServiceServer { get { return _navId.WebServiceServer; } }
		public int WebServicePort { get { return _navId.WebServicePort; } }
		public bool IsWebServiceSSLEnabled { get { return _navId.IsWebServiceSSLEnabled; } }
		public bool UseNtlmOnly { get { return _navId.UseNtlmOnly; } }
		public NavAuthType AuthType { get { return _navId.AuthType; } }
		public NavExtensionModel ExtensionModel { get { return _navId.ExtensionModel; } }
		public string ConfiguratorUrl { get { return _configuratorUrl; } }
	}  //  end of class MSNavConfigSettingsReader

}  //  end of namespace Renlerio.MPC.Common.Integration.MSNav
