/*
 * Holds two immutable records tied to a publish set id: ObjectLink, a link with its URL, image,
 * text, tooltip, sequence number and style attached to an object given by ObjectId and MapType
 * with an optional ParentId, and ObjectLinkPattern, a pattern string with its id and an
 * environments string. Both are filled once through their constructors and expose only getters,
 * and neither type holds any logic beyond storing what it is given.
 */
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.Common.Configurator
{
    public sealed class ObjectLink
    {
        /// <summary>
        /// Values stored in MapType next to ObjectId; nothing in these classes branches on them.
        /// </summary>
        public enum ObjectLinkMapType
        {
            Series,
            Model,
            Category,
            CategoryOptionDefault,
            Option
        }

        public ObjectLink(int publishSetId, string linkId, string url, int seqNo, string imageUrl, string text, string tooltip, string objectId, ObjectLinkMapType mapType, string parentId, ObjectLinkStyle style)
        {
            PublishSetId = publishSetId;
            LinkId = linkId;
            Url = url;
            SeqNo = seqNo;
            ImageUrl = imageUrl;
            Text = text;
            ToolTip = tooltip;
            ObjectId = objectId;
            MapType = mapType;
            ParentId = parentId;
            Style = style;
            StyleOptions = style;
        }

        public int PublishSetId { get; }

        public string LinkId { get; }

        public string Url { get; }

        /// <summary>
        /// Stored exactly as passed; no ordering is applied here.
        /// </summary>
        public int SeqNo { get; }

        public string ImageUrl { get; }

        public string Text { get; }

        public string ToolTip { get; }

        public string ObjectId { get; }

        public ObjectLinkMapType MapType { get; }

        public string ParentId { get; }

        public ObjectLinkStyle Style { get; }

        public ObjectLinkStyle StyleOptions { get; }
    }

    public sealed class ObjectLinkPattern
    {
        public ObjectLinkPattern(int publishSetId, string patternId, string pattern, string environments)
        {
            PublishSetId = publishSetId;
            PatternId = patternId;
            Pattern = pattern;
            Environments = environments;
        }

        public int PublishSetId { get; }

        public string PatternId { get; }

        public string Pattern { get; }

        /// <summary>
        /// Kept as the single string passed in; it is not split or parsed here.
        /// </summary>
        public string Environments { get; }
    }
}
