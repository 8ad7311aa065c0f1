/*
 * Batch options numbered 0 to 5, with RecalcOnEnd as zero.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum BatchOption
	{
		RecalcOnEnd = 0,
		RecalcOnEach = 1,
		None = 2,
		Hybrid = 3,
		MultiSelect = 4,
		CPQAndPlugins = 5
	}
}
