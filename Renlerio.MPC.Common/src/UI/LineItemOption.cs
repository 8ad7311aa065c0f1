/*
 * Represents a line item as an option in a page section, carrying snapshot details such as series,
 * model, images, config states, user access and snapshot date. Its id is used as both the option
 * id and the client id, and it has no selection id. Its property set is looked up from the publish
 * set cache by PublishSetId instead of coming from the page's UI definition.
 */
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.Security;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.UI
{
    public sealed class LineItemOption : UIOptionBase
    {
        public LineItemOption(UIDefnOptionPageSectionBase pageSection, string id) : base(pageSection, id, id, null)
        {
        }

        public int PublishSetId { get; set; }

        #region Snapshot

        public string Series { get; internal set; }

        public string Model { get; internal set; }

        public string SeriesImageUrl { get; internal set; }

        public string ModelImageUrl { get; internal set; }

        public UserConfigState HostConfigState { get; internal set; }

        public UserConfigState ConfigState { get; internal set; }

        public UserAccess UserAccess { get; set; }

        public CulturedDateTime? SnapshotDate { get; set; }

        #endregion
        /// <summary>
        /// Overrides the UI-definition property set. On every read it fetches the publish set for
        /// PublishSetId from the cache and then that set's properties, so PublishSetId must be set
        /// before this is read.
        /// </summary>
        public override MasterPropertySet PropertySet
        {
            get
            {
                var ps = Renlerio.MPC.Common.StateManagement.IdentifiersUtil.GetPublishSetFromCache(PublishSetId, false);
                var pr = MasterCacheUtil.GetProperties(ps);
                return pr;
            }
        }

        public override string ClientJS()
        {
            // Names the client-side handler wired to this option's selector.
            return "selOpt(event);";
        }
    }
}
