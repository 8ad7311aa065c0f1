/*
 * Button-set codes 0 to 5 in the lowest hex digit, apart from icon codes.
 */
namespace Renlerio.MPC.WinApps.Common.Dialogs
{
    public enum MsgButtons
	{
		OK = 0x0000,
		OKCancel = 0x0001,
		AbortRetryIgnore = 0x0002,
		YesNoCancel = 0x0003,
		YesNo = 0x0004,
		RetryCancel = 0x0005
	}
}
