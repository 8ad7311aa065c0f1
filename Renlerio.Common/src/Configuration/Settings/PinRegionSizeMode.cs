/*
 * Pin region size modes; Fixed is zero and so the default.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum PinRegionSizeMode
	{
		Fixed = 0,
		Resizable = 1,
		Auto = 2
	}
}
