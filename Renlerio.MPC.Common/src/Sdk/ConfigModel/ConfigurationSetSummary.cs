/*
 * Plain holder for the number of entries in a configuration set.
 */
using Renlerio.Common.Configurator;

namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
	public sealed class ConfigurationSetSummary : IConfigurationSetSummary
	{
		public int EntryCount { get; set; }
	}
}
