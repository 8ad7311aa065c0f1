/*
 * Snapshot modes; Disabled is an alias of Off (0).
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum ConfigSnapshotMode
	{
		Off = 0,
		OnChange = 1,
		Disabled = Off,
		OnSave = 2
	}
}
