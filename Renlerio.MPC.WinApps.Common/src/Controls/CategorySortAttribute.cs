/*
 * Chooses the key for ordering categories: Id, sequence number or description.
 */
namespace Renlerio.MPC.WinApps.Common.Controls
{
	public enum CategorySortAttribute
	{
		Id			= 0x0000,
		SeqNo		= 0x0001,
		Description	= 0x0002,
	}
}
