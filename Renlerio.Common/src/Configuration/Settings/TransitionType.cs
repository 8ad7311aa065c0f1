/*
 * Transition types; None is 2, while Default is zero.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum TransitionType
	{
		Default = 0,
		Bar = 1,
		None = 2
	}
}
