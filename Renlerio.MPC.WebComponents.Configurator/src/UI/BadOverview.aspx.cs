using Renlerio.Common.Configurator;
using Renlerio.Common.Web;
using Renlerio.MPC.Common.Configurator;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    /// <summary>
    /// This web page is shown when attempting to navigate to an invalid overview page.
    /// </summary>
    public class BadOverview : Page
    {
        protected Literal litTitle;
        protected Literal litContent;

        /// <summary>
        /// This method gathers the information about what overview was
        /// erroneously requested and displays that information to the user.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            string overviewType = WebCommon.GetQueryStringValue("OverviewType");
            string id = WebCommon.GetQueryStringValue("ID");
            // Every query value is HTML-encoded before it goes into the Literal, which renders its
            // text without encoding.
            string content = "Overview Type: " + Server.HtmlEncode(overviewType) + "<br />ID: " + Server.HtmlEncode(id);

            // Category and SuperCategory only add another view of the same ID; any other type
            // shows just the two base lines.
            if (overviewType == "Category")
            {
                content += "<br>Client Id: " + Server.HtmlEncode(id);
            }
            else if (overviewType == "SuperCategory")
            {
                content += "<br><b>" + Server.HtmlEncode(id) + "</b>";
            }

            litTitle.Text = "Invalid Overview";
            litContent.Text = content;
        }
    }
}
