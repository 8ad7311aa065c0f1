using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;

using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
	public partial class AccessDenied : PageHeaderBase
	{

	}
}
