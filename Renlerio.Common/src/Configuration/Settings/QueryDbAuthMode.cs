/*
 * Query database auth modes; no member has the value 2.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum QueryDbAuthMode
	{
		Off = 0,
		AsConfigured = 1,
		Sql = 3
	}
}
