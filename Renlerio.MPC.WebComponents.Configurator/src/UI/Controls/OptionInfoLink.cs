/*
 * Help link that calls expOptHelp on click and can render itself, with custom markup, to an HTML
 * string.
 */
using System.Globalization;
using System.IO;
using System.Text;
using System.Web.UI;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public sealed class OptionInfoLink : SimpleLinkBaseWithMarkup
    {
        /// <summary>
        /// Defaults to image appearance, using btnHelp.png.
        /// </summary>
        public OptionInfoLink() : this(ButtonAppearance.Image)
        { }

        public OptionInfoLink(ButtonAppearance appearance)
            : base(StringCache.GetStrings()["CTL_OPTIONINFO"], appearance)
        {
            ImageFileName = "btnHelp.png";
        }

        public override string ClientActionJSFunction
        {
            get { return "return expOptHelp(event);"; }
        }

        /// <summary>
        /// Builds a temporary instance carrying the supplied markup and renders it into a string
        /// with an invariant-culture writer, outside any control tree.
        /// </summary>
        public static string BuildLink(ButtonAppearance appearance, string text, string markup)
        {
            OptionInfoLink infoLink =new OptionInfoLink(appearance) { Markup=markup };
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture))
            using (HtmlTextWriter tw = new HtmlTextWriter(sw))
                infoLink.Render(tw);

            return sb.ToString();
        }
    }
}
