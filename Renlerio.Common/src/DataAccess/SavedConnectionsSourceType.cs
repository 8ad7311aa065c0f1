/*
 * Saved connection sources; the last three names alias values 1 to 3.
 */
namespace Renlerio.Common.DataAccess
{
	public enum SavedConnectionsSourceType
	{
		None = 0,
		FilePath = 1,
		DatabaseConnectionString = 2,
		DatabaseFamily = 3,
		File = FilePath,
		Database = DatabaseConnectionString,
		DesignCenterDb = DatabaseFamily
	}
}
