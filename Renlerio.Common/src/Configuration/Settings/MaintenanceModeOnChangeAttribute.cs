/*
 * A prompt-on-change attribute with OK/Cancel buttons and a warning icon that fires only when the
 * maintenance mode moves away from Publishing.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Configuration.Settings
{
	public class MaintenanceModeOnChangeAttribute: PromptOnChangeAttribute
	{
		public MaintenanceModeOnChangeAttribute():
			base("The Maintenance Mode should not be changed from 'Publishing' if a publish process is still in progress.\r\nPlease confirm before continuing.", PromptOnChangeButtons.OKCancel, PromptOnChangeIcon.Warning)
		{
			
		}

		/// <summary>
		/// Both strings are mapped with Normal as the fallback. E.g. Publishing to Normal prompts,
		/// while Normal to Publishing and Publishing to Publishing do not.
		/// </summary>
		public override bool CheckShowPrompt(string oldValue, string newValue)
		{
			var oldMaintenanceMode = oldValue.ToEnumValue(SiteMaintenanceMode.Normal);
			var newMaintenanceMode = newValue.ToEnumValue(SiteMaintenanceMode.Normal);
			return oldMaintenanceMode == SiteMaintenanceMode.Publishing && !(newMaintenanceMode == oldMaintenanceMode);
		}
    }
}
