/*
 * Maintenance modes; the last three names alias Normal, Publishing and Admin.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum SiteMaintenanceMode
	{
		Unknown = 0,
		Normal = 1,
		Publishing = 2,
		Admin = 3,
		Standard = Normal,
		Publisher = Publishing,
		Administrator = Admin
	}
}
