namespace Renlerio.MPC.WinApps.Common.Configuration
{
	/// <summary>
	/// Marks the settings of one host system (Dynamics CRM, Dynamics NAV…) that HostSystemSettings keeps
	/// and saves with the user's settings.
	/// </summary>
	public interface ISystemSettings
	{
	}
}
