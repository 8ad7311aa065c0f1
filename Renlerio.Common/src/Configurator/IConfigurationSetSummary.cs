/*
 * Summarizes a configuration set by its number of entries.
 */
namespace Renlerio.Common.Configurator
{
	public interface IConfigurationSetSummary
	{
		int EntryCount { get; }
	}
}
