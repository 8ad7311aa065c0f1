/*
 * Saved connection filters; Standard is zero and so the default.
 */
namespace Renlerio.Common.DataAccess
{
	public enum SavedConnectionFilter
	{
		Standard = 0,
		Family = 1,
		RuntimeOnly = 2
	}
}
