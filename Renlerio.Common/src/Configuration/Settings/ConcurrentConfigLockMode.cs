/*
 * Setting for how concurrent configuration locking is enforced.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum ConcurrentConfigLockMode
	{
		EntireConfiguration,
		UseIntegratorFeatureSet,
		DoNotEnforce,
		UseFeatureManagerIfAvailable
	}
}
