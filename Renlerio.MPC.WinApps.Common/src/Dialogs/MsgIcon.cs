/*
 * Icon codes in the 0x10 digit; names that share a value, such as Error, Hand and Stop, are
 * aliases.
 */
namespace Renlerio.MPC.WinApps.Common.Dialogs
{
    public enum MsgIcon
	{
		None = 0x00,
		Error = 0x10,
		Hand = 0x10,
		Stop = 0x10,
		Question = 0x20,
		Exclamation = 0x30,
		Warning = 0x30,
		Asterisk = 0x40,
		Information = 0x40
	}
}
