/*
 * Forwarding policies; Undefined is an alias of NoPolicy (0).
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum ForwardingPolicy
	{
		NoPolicy = 0,
		ExactlyX = 1,
		Any = 2,
		Undefined = NoPolicy
	}
}
