/*
 * Chooses whether a property is shown by its Id or its Label.
 */
namespace Renlerio.MPC.WinApps.Common.Controls
{
	public enum PropertyDisplayText
	{
		Id		= 0x0000,
		Label	= 0x0001,
	}
}
