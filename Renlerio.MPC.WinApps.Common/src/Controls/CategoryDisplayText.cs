/*
 * Chooses whether a category is shown by its Id or its Description.
 */
namespace Renlerio.MPC.WinApps.Common.Controls
{
	public enum CategoryDisplayText
	{
		Id			= 0x0000,
		Description	= 0x0001,
	}
}
