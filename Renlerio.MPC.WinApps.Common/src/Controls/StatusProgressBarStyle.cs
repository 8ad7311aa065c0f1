/*
 * Colour choices for a status progress bar, beside the default style.
 */
namespace Renlerio.MPC.WinApps.Common.Controls
{
	public enum StatusProgressBarStyle
	{
		Default,
		BarCyan,
		BarGreen,
		BarTan,
		BarOrange,
		BarYellow,
	}
}
