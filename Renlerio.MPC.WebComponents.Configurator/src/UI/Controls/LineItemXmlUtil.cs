using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// The extension object that the line item selection screen's transform reaches through the
    /// urn:LineItemXmlUtil namespace; it holds the section the page worked out. The stylesheet is
    /// the site's own and none ships here, so no template calls are known.
    /// </summary>
    public class LineItemXmlUtil
    {
        private readonly LineItemPageSection _section;

        public LineItemXmlUtil(LineItemPageSection section)
        {
            _section = section;
        }
    }
}
