/*
 * Describes a target site as read from XML with the root element "targetSite", holding database
 * settings, optional MS CRM settings and a bounded command timeout. ConvToTargetSite copies these
 * values into a TargetSite. It adds an MSCrmIntegration only when a CRM URL was read. Name is not
 * part of the XML and must be assigned separately before the conversion.
 */
using System;
using System.Xml.Serialization;
using Renlerio.Core.Utility;
using Renlerio.Common;
using Renlerio.Common.Utility;

using MPCDA = Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.Common.Integration
{
	[XmlRoot("targetSite")]
	public class TargetSiteV1
	{
		/// <summary>
		/// Converts an object of this class to the configured class structure
		/// </summary>
		/// <returns></returns>
		public TargetSite ConvToTargetSite()
		{
			// Name is passed along as it stands, so an unassigned Name reaches TargetSite as null.
			TargetSite result = new TargetSite(this.Name)
			{
					CommandTimeout = CommandTimeout,
					DatabaseServer = DatabaseServer,
					DatabaseName = DatabaseName,
					DatabaseUserName = DatabaseUserName,
					DatabasePassword = DatabasePassword,
					WebConfiguratorRootPath = WebConfiguratorRootPath
			};

			// Without a CRM URL, the result's Integration is left as the TargetSite constructor
			// set it.
			if (!String.IsNullOrEmpty(CrmUrl))
			{
				// MS CRM integration info
				result.Integration = new MSCrmIntegration()
				{
						OrganizationId = CrmOrganizationId,
						OrganizationName = CrmOrganizationName,
						Url = CrmUrl,
						ConfiguratorUrl = ExpUrl
				};
			}

			return result;
		}


		/// <summary>
		/// The name of this OU.
		/// It is not serialized and is set outside serialization.
		/// </summary>
		[XmlIgnore]
		public string Name { get; internal set; }

		[XmlElement("dbServer")]
		public string DatabaseServer { get; set; }

		[XmlElement("dbName")]
		public string DatabaseName { get; set; }

		[XmlElement("dbUserId")]
		public string DatabaseUserName { get; set; }

		[XmlElement("dbPassword")]
		public string DatabasePassword { get; set; }

		[XmlElement("webConfiguratorRootPath")]
		public string WebConfiguratorRootPath { get; set; }

		[XmlElement("crmUrl")]
		public string CrmUrl { get; set; }

		[XmlElement("crmServicesUrl")]
		public string CrmServicesUrl { get; set; }

		[XmlElement("expUrl")]
		public string ExpUrl { get; set; }

		[XmlElement("crmOrganizationId")]
		public string CrmOrganizationIdString { get; set; }

		[XmlIgnoreAttribute]
		public Guid CrmOrganizationId
		{
			get
			{
				Guid result = Guid.Empty;
				// A missing or unparseable id string yields Guid.Empty, which then becomes the
				// integration's OrganizationId.
				return GuidExt.TryParse(CrmOrganizationIdString, out result) ? result : Guid.Empty;
			}
		}

		[XmlElement("crmOrganizationName")]
		public string CrmOrganizationName { get; set; }

		#region commandTimeout
		// The properties associated with the database connection
		[XmlElement("commandTimeout")]
		public int CommandTimeout
		{
			get
			{
				return _commandTimeout;
			}
			set
			{
				// XmlSerializer assigns through this setter, so values read from XML also go
				// through ToRange with bounds MinCommandTimeout and MaxCommandTimeout.
				_commandTimeout = MiscUtil.ToRange<int>(value, MinCommandTimeout, MaxCommandTimeout);
			}
		}

		#endregion
		public const string DefaultExt = ".targetsite";
		public const int MinCommandTimeout = 0;
		public const int MaxCommandTimeout = 3600;
		/// <summary>
		/// The initializer does not go through the setter. It is the value kept when the XML has no
		/// commandTimeout element.
		/// </summary>
		private int _commandTimeout = RuntimeGlobals.DefaultCommandTimeout;

	}
}
