/*
 * Error reporting levels; Off is an alias of None (0).
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum ErrorReportingLevel
	{
		None = 0,
		Off = None,
		Simple = 1,
		Debug = 2,
		Generic = 3
	}
}
