using System.Globalization;
using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Template helpers for the line item selection screen's transform: what the section worked out
    /// for each line item (image, access, snapshot time) and the configuration xml does not hold.
    /// Line items are found by their id attribute; an unknown id gives an empty answer.
    /// </summary>
    public class LineItemXmlUtil
    {
        private readonly LineItemPageSection _section;

        public LineItemXmlUtil(LineItemPageSection section)
        {
            _section = section;
        }

        public string GetImageUrl(int lineItemId)
        {
            return getLineItem(lineItemId)?.ImageUrl ?? string.Empty;
        }

        public bool CanEdit(int lineItemId)
        {
            var lineItem = getLineItem(lineItemId);
            return lineItem?.UserAccess != null && lineItem.UserAccess.CanEdit();
        }

        public string GetSnapshotDate(int lineItemId)
        {
            return getLineItem(lineItemId)?.SnapshotDate?.ToString() ?? string.Empty;
        }

        private LineItemOption getLineItem(int lineItemId)
        {
            return (LineItemOption)_section.GetOptionById(lineItemId.ToString(CultureInfo.InvariantCulture));
        }
    }
}
