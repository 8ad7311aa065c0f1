/*
 * Units for sizes, from kilobytes to terabytes, or a percentage.
 */
namespace Renlerio.MPC.WinApps.Common.Forms
{
	public enum DatabaseSizeUnit
	{
		KB,
		MB,
		GB,
		TB,
		Pct		// percent
	}
}
