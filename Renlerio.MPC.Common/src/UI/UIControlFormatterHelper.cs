using Renlerio.MPC.Common.StateManagement;

using Renlerio.Common.Web;

using Renlerio.Core.Utility.Xml;

using Renlerio.MPC.Common.UI;

using System.Resources;
using System;
using System.Web;

namespace Renlerio.MPC.Common.UI
{
    /// <summary>
    /// Provides static methods for formatting values to be displayed to the client, 
    /// and for formatting and parsing values entered by the client.
    /// </summary>
    public static class UIControlFormatterHelper
    {
        #region Public Static Methods


        /// <summary>
        /// Applies static formatting and cleans up a static property value for client display. 
        /// If the <paramref name="newValue"/> is a string value, it is scrubbed of soft carriage returns/linefeeds 
        /// and of *unnecessary* line breaks. Embeds line breaks with &lt;BR&gt; tags in <paramref name="newValue"/>.
        /// Applies HTML character entity encoding (&amp;amp;).
        /// Finally, it applies the HTML markup encoding.
        /// </summary>
        /// <param name="newValue">The value to be cleaned up.</param>
        /// <param name="prop">The <see cref="IPropertyFormat"/> object that has the static formats.</param>
        /// <returns>The fixed-up value.</returns>
        public static String CleanupStaticValueForDisplay(Object newValue, IPropertyFormat prop, PropertyRenderContext renderContext = null, CompatEngine engine = null)
        {
            // Null input yields an empty string rather than the text "null" or an exception.
            if (newValue == null) return String.Empty;


            String fixedUp;
            // Order matters for text: whitespace stripping and BR insertion run before formatting
            // (raw text formats insert BR after encoding), and encoding runs last so the format output is encoded too.
            if (prop.DataType == PropertyDataType.Text)
            {
                String s = (newValue as String) ?? newValue.ToString();
                // Whitespace is only stripped from values containing markup; plain text keeps its
                // spacing for the line break conversion.
                fixedUp = s.ContainsHtmlMarkup()
                              ? XmlCommon.StripXmlWhitespace(s)
                              : s;
                fixedUp = prop.HasRawTextFormat ? fixedUp : fixedUp.ReplaceLineBreaksWithBR();
                fixedUp = prop.ApplyFormat(fixedUp, renderContext: renderContext);
                // Raw text formats encode everything and then get BR tags for line breaks;
                // otherwise only non-markup characters are encoded.
                fixedUp = prop.HasRawTextFormat
                              ? HttpUtility.HtmlEncode(fixedUp).ReplaceLineBreaksWithBR()
                              : fixedUp.EncodeNonMarkup();
            }
            else
            {
                // Price formats need the engine's price format; a given engine takes precedence
                // over the one from user state. Non-text values are not HTML encoded here.
                fixedUp = prop.HasPriceFormat
                              ? prop.ApplyFormat(newValue, (engine ?? UserState.Util.GetEngineDirect()).PriceFormat, renderContext)
                              : prop.ApplyFormat(newValue, renderContext: renderContext);
            }
            return fixedUp;
        }

        #endregion
    }


}
