/*
 * Panel states, from Hidden (0) to Maximized (3).
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum PanelState
	{
		Hidden = 0,
		Minimized = 1,
		Normal = 2,
		Maximized = 3
	}
}
