/*
 * An empty abstract base that global settings classes derive from.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public abstract class GlobalSettingsBase
	{
		protected GlobalSettingsBase()
		{
			
		}
	}
}
