/*
 * Holds the settings of a NetSuite target site (account, version, configurator root URL, sandbox
 * and beta flags), which only code in this assembly can set.
 */
using Renlerio.MPC.Common.Integration.NetSuite;

namespace Renlerio.MPC.Common.TargetSite
{
	public sealed class NetSuiteIntegrationInfo : TargetSiteIntegrationInfoBase
	{
		public override string IntegrationTypeName => nameof(NetSuiteIntegration);
		public override string FriendlyName => "NetSuite";
		public string VersionString { get; internal set; }
		public string Account { get; internal set; }
		public string ConfiguratorRootUrl { get; internal set; }
		public bool IsSandbox { get; internal set; }
		public bool IsBeta { get; internal set; }

		internal NetSuiteIntegrationInfo()  { }
	}
}
