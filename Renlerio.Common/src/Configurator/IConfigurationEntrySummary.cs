/*
 * Identifies a configuration entry by its series id and model id.
 */
namespace Renlerio.Common.Configurator
{
	public interface IConfigurationEntrySummary
	{
		string SeriesId { get; }
		string ModelId { get; }
	}

}
