/*
 * Plain settable holder for an entry's series and model ids.
 */
using Renlerio.Common.Configurator;

namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
	public sealed class ConfigurationEntrySummary : IConfigurationEntrySummary
	{
		public string SeriesId { get; set; }
		public string ModelId { get; set; }
	}
}
