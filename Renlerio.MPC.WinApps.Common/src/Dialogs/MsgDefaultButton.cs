/*
 * Default-button codes in the 0x100 digit, so they combine with button codes.
 */
namespace Renlerio.MPC.WinApps.Common.Dialogs
{
    public enum MsgDefaultButton
	{
		Button1 = 0x0000,
		Button2 = 0x0100,
		Button3 = 0x0200
	}
}
