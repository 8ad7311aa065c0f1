/*
 * User control backing a snapshot notice. The constructor captures the current user's localized
 * string cache and access rights once. The markup-facing members expose the snapshot date and line
 * item ID, a title string ID, formatted strings and permission checks.
 */
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using System;
using System.Web.Caching;
using Renlerio.Common.Security;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public partial class SnapshotNotice : System.Web.UI.UserControl
    {
        private readonly StringCacheEntry _strings;
        private readonly UserAccess _userAccess;

        public SnapshotNotice()
        {
            var userState = UserState.Get(true);
            _strings = StringCache.GetStrings(userState, null);
            _userAccess = userState.UserAccess;
        }

        protected internal CulturedDateTime SnapshotDate { get; set; }
        protected internal string LineItemId { get; set; }

        protected internal string Title
        {
            get
            {
                // Returns a string ID rather than text: "-1" selects the new-snapshot title, and
                // any other value, null included, selects the existing-snapshot title.
                return LineItemId == (-1).ToString() ? "NEWSNAPSHOT_TITLE" : "EXISTINGSNAPSHOT_TITLE";
            }
        }

        /// <summary>
        /// Because tokens is a params array, calling with no tokens passes an empty array and still
        /// goes through string.Format. Any failure, such as a lookup error or "{1}" with only one
        /// token, is logged, and the stringId itself is returned.
        /// </summary>
        protected string OutputString(string stringId, params object[] tokens)
        {
            try
            {
                if(tokens == null)
                    return _strings[stringId];

                return string.Format(_strings[stringId], tokens);
            }
            catch(Exception)
            {
                Log.Write("Unable to retrieve specified string for output in SnapshotNotice: '" + stringId + "'.");
                return stringId;
            }
        }

        protected bool CanView()
        {
            return _userAccess.CanView();
        }

        protected bool CanEdit()
        {
            return _userAccess.CanEdit();
        }

        protected bool CanSave()
        {
            return _userAccess.CanSave();
        }
    }
}
