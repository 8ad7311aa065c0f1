/*
 * Kinds of installation run: new install, upgrade or granting permissions.
 */
namespace Renlerio.MPC.WinApps.Common.Data
{
	public enum InstallationType
	{
		NewInstall,
		Upgrade,
		GrantPermissions,
	}
}
