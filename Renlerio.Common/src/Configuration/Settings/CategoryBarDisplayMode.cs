/*
 * Category bar display modes: Default (0) or Hidden (1).
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum CategoryBarDisplayMode
	{
		Default = 0,
		Hidden = 1
	}
}
