using System.Xml.Serialization;

namespace Renlerio.Common.Configuration
{
	/// <summary>
	/// Various Single Sign On authentication types
	/// </summary>
	public enum AuthenticationType
	{
		/// <summary>
		/// Custom authentication
		/// </summary>
		[XmlEnum("Custom")]
		Custom,

		/// <summary>
		/// OAuth2 authentication
		/// </summary>
		[XmlEnum("OAuth2")]
		OAuth2,

		/// <summary>
		/// OpenId authentication
		/// </summary>
		[XmlEnum("OpenId")]
		OpenIdConnect,

		/// <summary>
		/// OAuth2 sign-in through the configurator's own STS
		/// </summary>
		[XmlEnum("ConfiguratorOAuth")]
		ConfiguratorOAuth,

		/// <summary>
		/// OAuth2 sign-in through Dynamics CRM
		/// </summary>
		[XmlEnum("MSCRMOAuth")]
		MSCRMOAuth
	}
}
