/*
 * Holds the most recently used MS NAV values. The XML-ignored NavIdentifier property is built only
 * from the version, the company web service URL and the NTLM flag, and writing it sets only those
 * three fields.
 */
using Renlerio.MPC.Common.Integration.MSNav;

namespace Renlerio.MPC.WinApps.Common.Configuration
{
	public sealed class MSNavSystemSettings : ISystemSettings
	{
		[System.Xml.Serialization.XmlIgnore]
		public NavIdentifier NavIdentifier
		{
			get
			{
				if (!string.IsNullOrEmpty(this.MruCompanyWebServiceUrl))
				{
					return NavIdentifier.FromURL(
						this.MruNavVersion,
						this.MruCompanyWebServiceUrl,
						this.UseNtlmOnly);
				}
				// With a null or empty URL, a default NavIdentifier is returned and the stored
				// version and NTLM flag are ignored.
				return new NavIdentifier();
			}
			set
			{
				NavIdentifier identifier = value ?? new NavIdentifier();

				this.MruNavVersion = identifier.NavVersion;
				// The root company web service URL is stored rather than the identifier's full
				// URL, and the getter later rebuilds the identifier from it with FromURL.
				this.MruCompanyWebServiceUrl = identifier.GetRootCompanyWebServiceUrl();
				this.UseNtlmOnly = identifier.UseNtlmOnly;
			}
		}

		public MSNavVersion MruNavVersion;
		public string MruCompanyWebServiceUrl;
		public string MruConfiguratorUrl;
		public bool UseNtlmOnly;

		public string MruNavDbServerName;
		public string MruNavDbName;
		public bool MruNavDbWindowsAuth;
		public bool MruNavDbSqlAuth;
		public string MruNavDbUserName;

		public string MruNavAppPath;
	}
}
