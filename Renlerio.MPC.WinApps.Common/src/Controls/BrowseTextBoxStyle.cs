/*
 * Picks between the default look and a flyout look for a browse box.
 */
namespace Renlerio.MPC.WinApps.Common.Controls
{
	public enum BrowseTextBoxStyle
	{
		Default = 0,
		Flyout = 1
	}
}
