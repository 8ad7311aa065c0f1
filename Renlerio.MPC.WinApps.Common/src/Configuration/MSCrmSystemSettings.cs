/*
 * Holds the most recently used MS CRM connection values as public serializable fields. The
 * XML-ignored CrmConfiguratorIdentifier property builds an identifier from those fields and, when
 * assigned, splits one back into them.
 */
using System;
using Renlerio.MPC.Common.Integration.MSCrm;

namespace Renlerio.MPC.WinApps.Common.Configuration
{
	public sealed class MSCrmSystemSettings : ISystemSettings
	{
		[System.Xml.Serialization.XmlIgnore]
		public CrmConfiguratorIdentifier CrmConfiguratorIdentifier
		{
			get
			{
				// Null URLs become empty strings, and a null organization name becomes
				// CrmOrganizationIdentifier.Unspecified, whatever MruOrgGuid holds.
				return new CrmConfiguratorIdentifier(
					MruVersion,
					MruCrmUrl ?? string.Empty,
					MruSvcUrl ?? "",
					MruCfgUrl ?? "",
					(MruOrgName == null)
						? CrmOrganizationIdentifier.Unspecified
						: new CrmOrganizationIdentifier(MruOrgName, this.MruOrgGuid),
					null);
			}
			set
			{
				CrmConfiguratorIdentifier identifier = value;

				// A null identifier resets every field this property covers to its default;
				// MruConnectMode is never touched here.
				this.MruVersion = (identifier == null) ? MSCrmVersion.Default : identifier.CrmVersion;
				this.MruCrmUrl = (identifier == null) ? null : identifier.CrmUrl;
				this.MruSvcUrl = (identifier == null) ? null : identifier.CrmServicesUrl;
				this.MruCfgUrl = (identifier == null) ? null : identifier.ConfiguratorUrl;
				this.MruOrgName = (identifier == null) ? null : identifier.Organization.Name;
				this.MruOrgGuid = (identifier == null) ? Guid.Empty : identifier.Organization.Id;
			}
		}

		public Guid MruOrgGuid = Guid.Empty;

		public MSCrmVersion MruVersion;
		public string MruConnectMode;
		public string MruCrmUrl;
		public string MruSvcUrl;
		public string MruCfgUrl;
		public string MruOrgName;
	}
}
