/*
 * Groups a category page section, its settings, user access and a table cell as plain public
 * fields, with no logic or defaults.
 */
using Renlerio.Common.Security;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.StateManagement;
using System.Web.UI;
using System.Web.UI.WebControls;
using Point = System.Drawing.Point;
using Renlerio.MPC.Common;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	public class PropGridRenderSettings
	{
		public CategoryPageSection CatSection;
		public PageSectionSettings CatSectionSettings;
		public UserAccess UserAccess;
		/// <summary>
		/// No constructor sets this, so the TableCell stays null until a caller assigns it.
		/// </summary>
		public TableCell Container;
	}
}
