/*
 * Config lock choices; None and Lock are aliases of No and Yes.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum AllowConfigLock
	{
		No = 0,
		Yes = 1,
		OnSave = 2,
		Always = 3,
		CurrentPendingLock = 4,
		CurrentToggleable = 5,
		Draft = 6,
		None = No,
		Lock = Yes
	}
}
