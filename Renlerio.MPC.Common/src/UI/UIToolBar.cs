/*
 * Holds toolbar state computed once from the category option info.
 */
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Common.UI
{
    public sealed class UIToolBar
    {
        public UIToolBar(IUserCategoryOptionInfo categoryOptionInfo)
        {
            // The global popup is shown when at least one category is counted as a global popup
            // category; a count of zero or less hides it.
            ShowGlobalPopup = categoryOptionInfo.GlobalPopupCategoryCount > 0;
        }

        public bool ShowGlobalPopup { get; }
    }
}
