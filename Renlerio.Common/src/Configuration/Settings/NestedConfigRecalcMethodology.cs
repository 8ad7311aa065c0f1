/*
 * Recalculation methods for nested configurations; Default is zero.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum NestedConfigRecalcMethodology
	{
		Default = 0,
		Legacy = 1,
		ParentChildOnly = 2,
		ModifiedSetRecalc = 3
	}
}
