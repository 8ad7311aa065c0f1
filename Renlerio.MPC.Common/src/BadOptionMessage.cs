using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Represents a parse message for errors at the configuration option level.
    /// </summary>
    /// <seealso cref="Renlerio.MPC.Common.ConfigurationParserMessageBase" />
    internal class BadOptionMessage : ConfigurationParserMessageBase
    {
        public BadOptionMessage(string categoryId, string text = null)
            : base(text)
        {
            CategoryId = categoryId;
        }

        public string CategoryId { get; protected set; }

        /// <summary>
        /// Explicit text wins; otherwise the category template is filled with the category id.
        /// </summary>
        internal override string GetItemMessage(StringCacheEntry strings)
        {
            if (Text != null)
            {
                return Text;
            }
            return strings["GEN_MSG_BADPARSEWITHCAT"].Replace("{CATID}", CategoryId);
        }
    }
}
