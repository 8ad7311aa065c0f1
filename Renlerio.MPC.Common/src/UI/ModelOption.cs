/*
 * Represents a model choice in a page section. Its id serves as both option id and client id, and
 * it optionally carries a model variant id and a flag for whether variants exist.
 */
using Renlerio.Common.Configuration;
using Settings = Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.Common.UI
{
    public sealed class ModelOption : UIOptionBase
    {
        public ModelOption(UIDefnOptionPageSectionBase pageSection, string id, string variantId)
            : base(pageSection, id, id, null)
        {
            ModelVariantId = variantId;
        }
        /// <summary>
        /// Returns null unless option debug ids are enabled; otherwise it returns "mo:" followed by
        /// the id.
        /// </summary>
        public override string DebugId => UIDefn.DebugIds.HasFlag(Settings.DebugIdInclusion.Options) ? "mo:" + Id : null;
        public bool HasModelVariants { get; set; }

        public string ModelVariantId { get; set; }
        public override string ClientJS()
        {
            return "selOpt(event);";
        }
    }
}
