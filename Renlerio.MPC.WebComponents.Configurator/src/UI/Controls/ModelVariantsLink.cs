/*
 * Link that calls expShowModelVariants on click and can also render itself to an HTML string
 * through BuildLink.
 */
using System.Globalization;
using System.IO;
using System.Text;
using System.Web.UI;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public sealed class ModelVariantsLink : SimpleLinkBaseWithMarkup
    {
        /// <summary>
        /// Defaults to link appearance; no image file is set.
        /// </summary>
        public ModelVariantsLink() : this(ButtonAppearance.Link)
        { }

        public ModelVariantsLink(ButtonAppearance appearance)
            : base(StringCache.GetStrings()["CTL_MODELVARIANTS"], appearance)
        {
        }

        public string ModelId { get; set; }

        public override string ClientActionJSFunction
        {
            get { return "return expShowModelVariants(event)"; }
        }

        /// <summary>
        /// Renders a temporary instance with the given appearance and casing straight to a string,
        /// outside any control tree. The writer uses invariant culture.
        /// </summary>
        public static string BuildLink(ButtonAppearance appearance, CharacterCasing casing)
        {
            StringBuilder sb = new StringBuilder();
            ModelVariantsLink mvLink = new ModelVariantsLink(appearance) {Casing = casing};
            using (StringWriter sw = new StringWriter(sb, CultureInfo.InvariantCulture))
            using (HtmlTextWriter tw = new HtmlTextWriter(sw))
                mvLink.Render(tw);

            return sb.ToString();
        }
    }
}
