/*
 * Chooses the key for ordering properties: Id, sequence number or label.
 */
namespace Renlerio.MPC.WinApps.Common.Controls
{
	public enum PropertySortAttribute
	{
		Id			= 0x0000,
		SeqNo		= 0x0001,
		Label		= 0x0002,
	}
}
