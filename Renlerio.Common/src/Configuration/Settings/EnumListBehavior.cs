/*
 * Whether an enum list includes or excludes; Include is zero.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum EnumListBehavior
	{
		Include = 0,
		Exclude = 1
	}
}
