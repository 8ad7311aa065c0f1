/*
 * Override target kinds, numbered from UserName (0) to Browser (5).
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum OverrideTargetType
	{
		UserName = 0,
		WindowsGroupName = 1,
		SID = 2,
		HostName = 3,
		IPAddress = 4,
		Browser = 5
	}
}
