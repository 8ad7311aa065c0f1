using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Represents a configuration parser message.
    /// </summary>
    public abstract class ConfigurationParserMessageBase
    {
        /// <summary>
        /// Gets the configuration message.
        /// </summary>
        /// <param name="strings">The strings.</param>
        /// <returns></returns>
        internal abstract string GetItemMessage(StringCacheEntry strings);

        /// <summary>
        /// Gets the actual error text.
        /// </summary>
        public string Text { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationParserMessageBase"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        protected ConfigurationParserMessageBase(string text = null)
        {
            // Text is optional; subclasses may build their message from strings when it is null.
            Text = text;
        }
    }
}
