/*
 * Shows a scroll bar only when needed, or always.
 */
namespace Renlerio.MPC.WinApps.Common.Controls
{
	public enum ScrollBarVisibility
	{
		Auto = 0,
		Visible = 1,
	}
}
