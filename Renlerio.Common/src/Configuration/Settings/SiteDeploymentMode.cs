/*
 * Deployment modes; none is zero, so default(SiteDeploymentMode) has no name.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum SiteDeploymentMode
	{
		OnPrem = 1,
		Hosted = 2
	}
}
