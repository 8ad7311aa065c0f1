using Renlerio.MPC.Common.Web;

// ReSharper disable once CheckNamespace

namespace Renlerio.MPC.Common
{
    /// <summary>
    ///     Returns a text representing category error messages
    /// </summary>
    /// <seealso cref="Renlerio.MPC.Common.ConfigurationParserMessageBase" />
    internal class BadCategoryMessage : ConfigurationParserMessageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BadCategoryMessage"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        public BadCategoryMessage(string text = null) : base(text)
        {
        }

        /// <summary>
        /// Categories have no fallback template, so a message created without text yields null
        /// here.
        /// </summary>
        internal override string GetItemMessage(StringCacheEntry strings)
        {
            return Text;
        }
    }
}
