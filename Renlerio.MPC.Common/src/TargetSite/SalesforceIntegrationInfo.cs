/*
 * Holds the settings of a Salesforce target site, including app credentials and a configuration
 * compression flag; construction and every setter are internal to this assembly.
 */
using Renlerio.MPC.Common.Integration.Salesforce;

namespace Renlerio.MPC.Common.TargetSite
{
	public sealed class SalesforceIntegrationInfo : TargetSiteIntegrationInfoBase
	{
		public override string IntegrationTypeName => nameof(SalesforceIntegration);
		public override string FriendlyName => "Salesforce";
		public string VersionString { get; internal set; }
		public bool IsSandbox { get; internal set; }
		public string AppId { get; internal set; }
		public string AppSecret { get; internal set; }
		public bool CompressConfigurations { get; internal set; }


		internal SalesforceIntegrationInfo() { }
	}
}
