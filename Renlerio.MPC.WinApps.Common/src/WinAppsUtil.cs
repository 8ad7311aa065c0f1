using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Renlerio.MPC.WinApps.Common
{
	/// <summary>
	/// Helpers about the desktop the Windows Forms tools run on.
	/// </summary>
	public static class WinAppsUtil
	{
		/// <summary>
		/// True when controls are drawn with visual styles (themes), false under the classic look.
		/// </summary>
		public static bool IsVisualStylesEnabled()
		{
			return Application.RenderWithVisualStyles && VisualStyleInformation.IsEnabledByUser;
		}
	}
}
