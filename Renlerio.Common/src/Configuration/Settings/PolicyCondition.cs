/*
 * Policy conditions; the four later names alias Always (0) or OnDemand (1).
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum PolicyCondition
	{
		Always = 0,
		OnDemand = 1,
		Any = Always,
		ExpLines = OnDemand,
		Indicated = OnDemand,
		WhenPolicyItemsPresent = OnDemand
	}
}
