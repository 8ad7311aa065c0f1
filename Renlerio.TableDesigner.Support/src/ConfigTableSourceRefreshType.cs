/*
 * Refresh modes for a table source, with None as the zero default.
 */
namespace Renlerio.TableDesigner.Support
{
	public enum ConfigTableSourceRefreshType
	{
		None = 0,
		ManualRefresh = 1,
		RuntimeEvaluated = 2,
		DerivedList = 3
	}
}
