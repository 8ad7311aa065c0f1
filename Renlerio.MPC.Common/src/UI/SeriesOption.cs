/*
 * Represents a series choice in a page section, with its id used as both option id and client id
 * and no selection id. It also carries publish-set and sequence numbers and a publish-required
 * flag for the page.
 */
using Renlerio.Common.Configuration;
using Settings = Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.Common.UI
{
    public sealed class SeriesOption : UIOptionBase
    {
        public SeriesOption(UIDefnOptionPageSectionBase pageSection, string id) : base(pageSection, id, id, null)
        {
        }
        /// <summary>
        /// Returns null unless option debug ids are enabled; otherwise it returns "so:" followed by
        /// the id.
        /// </summary>
        public override string DebugId => UIDefn.DebugIds.HasFlag(Settings.DebugIdInclusion.Options) ? "so:" + Id : null;
        public int PublishSetId { get; internal set; }
        public int PubSetSeqNo { get; internal set; }
        public int SeqNo { get; internal set; }
        public bool PublishRequired { get; set; }
        public override string ClientJS()
        {
            return "selOpt(event);";
        }
    }
}
