/*
 * Pop-out placement modes: Auto (0) or Centered (1).
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum NonModalPopOutMode
	{
		Auto = 0,
		Centered = 1
	}
}
