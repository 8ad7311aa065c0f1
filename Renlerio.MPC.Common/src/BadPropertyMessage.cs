/*
 * Describes a parse failure at property level, keeping the category and option it belongs to and
 * turning them into display text when the message set is enumerated.
 */
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Represents a text parse error message for a configuration property.
    /// </summary>
    /// <seealso cref="Renlerio.MPC.Common.ConfigurationParserMessageBase" />
    internal class BadPropertyMessage : ConfigurationParserMessageBase
    {
        public BadPropertyMessage(string categoryId, string optionId, string text = null)
            : base(text)
        {
            CategoryId = categoryId;
            OptionId = optionId;
        }

        public string CategoryId { get; protected set; }

        public string OptionId { get; protected set; }

        public string PropertyId { get; protected set; }

        public bool IsStaticProperty
        {
            // A null, empty or whitespace option identifier marks the property as sitting directly
            // on the category rather than on an option.
            get { return string.IsNullOrWhiteSpace(OptionId); }
        }

        internal override string GetItemMessage(StringCacheEntry strings)
        {
            // Explicit text always wins; otherwise static properties fill only {CATID}, and the
            // rest fill both {CATID} and {OPTID} in the longer template.
            return Text ?? (IsStaticProperty
                ? strings["GEN_MSG_BADPARSEWITHCAT"].Replace("{CATID}", CategoryId)
                : strings["GEN_MSG_BADPARSEWITHCATOPT"].Replace("{CATID}", CategoryId).Replace("{OPTID}", OptionId));
        }
    }
}
