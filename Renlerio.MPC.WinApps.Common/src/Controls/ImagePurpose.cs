/*
 * Tells whether an image serves as a toolbar link or a background.
 */
namespace Renlerio.MPC.WinApps.Common.Controls
{
	public enum ImagePurpose
	{
		ToolbarLink,
		Background,
	}
}
