/*
 * Category bar styles, from Default (0) to Flat (4).
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum CategoryBarStyle
	{
		Default = 0,
		Classic = 1,
		Modern = 2,
		Tree = 3,
		Flat = 4
	}
}
