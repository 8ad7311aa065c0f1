#region

using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Web;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.UI;
using System.Web;
using System.Web.UI;

#endregion

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
	/// <summary>
	///		The web control that provides the header surface; anchoring the left and right aspects of the UI collectively.
	/// </summary>
	public class ConfigHeader : PageHeaderBase
	{
	}
}
