using System;
using System.Xml.Serialization;

namespace Renlerio.Common.Configuration
{
	/// <summary>
	/// Lists the supported Single Sign On external providers.
	/// </summary>
	public enum AuthenticationProvider
	{
		/// <summary>
		/// Unknown provider
		/// </summary>
		[XmlEnum("Unknown")]
		Unknown = 0,

		/// <summary>
		/// AzureAD provider
		/// </summary>
		[XmlEnum("AzureAD")]
		AzureAD,

		/// <summary>
		/// AzureB2C provider
		/// </summary>
		[XmlEnum("AzureB2C")]
		AzureB2C,

		/// <summary>
		/// Google provider
		/// </summary>
		[XmlEnum("Google")]
		Google,

		/// <summary>
		/// Facebook provider
		/// </summary>
		[XmlEnum("Facebook")]
		Facebook,

		/// <summary>
		/// Microsoft provider
		/// </summary>
		[XmlEnum("Microsoft")]
		Microsoft,

		/// <summary>
		/// Twitter provider
		/// </summary>
		[XmlEnum("Twitter")]
		Twitter,

		/// <summary>
		/// Salesforce provider
		/// </summary>
		[XmlEnum("Salesforce")]
		Salesforce,

		/// <summary>
		/// Open ID Connect provider
		/// </summary>
		[XmlEnum("OpenIdConnect")]
		OpenIdConnect,

		/// <summary>
		/// Generic OAuth provider
		/// </summary>
		[XmlEnum("OAuth")]
		OAuth,

		/// <summary>
		/// Microsoft Entra ID provider
		/// </summary>
		[XmlEnum("EntraID")]
		EntraID
	}
}
