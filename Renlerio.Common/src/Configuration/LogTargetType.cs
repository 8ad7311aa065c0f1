/*
 * Log targets; FileSystem is zero and so the default.
 */
namespace Renlerio.Common.Configuration
{
	public enum LogTargetType
	{
		FileSystem,

		Database
	}
}
