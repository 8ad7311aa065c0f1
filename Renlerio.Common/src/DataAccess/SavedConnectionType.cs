/*
 * Saved connection types; Unknown is -1, so zero means Access, the default.
 */
namespace Renlerio.Common.DataAccess
{
	public enum SavedConnectionType
	{
		Unknown = -1,
		Access = 0,
		SqlServer_OleDb = 1,
		SqlServer_Native = 2,
		Odbc = 3,
		Special_WebConfigDb = 4,
		Special_MSCrmDb = 5,
		Special_MSCrmWebSvc = 6,
		Special_Assembly = 7
	}
}
