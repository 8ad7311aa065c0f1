/*
 * Base for markup-capable links whose caption and template output depend on a variant name. The
 * constructor takes the caption from the string cache under the default id plus an uppercased
 * variant suffix. Render either defers to the base rendering or expands placeholder tokens in
 * Base64-encoded custom markup.
 */
using System.Text.RegularExpressions;
using System.Web.UI;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.UI.Components;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public abstract class VariantLinkBaseWithMarkup : SimpleLinkBaseWithMarkup
    {
        private readonly string _linkVariantName;

        /// <summary>
        /// toVariantStringId is static because a constructor initializer cannot use instance
        /// members. A null variant is stored as empty, so the suffix and {ActionVariant} yield
        /// empty text.
        /// </summary>
        protected VariantLinkBaseWithMarkup(string defaultButtonTextId, ButtonAppearance buttonAppearance, string linkVariantName)
            : base(Common.Web.StringCache.GetStrings()[toVariantStringId(defaultButtonTextId,linkVariantName)], buttonAppearance)
        {
            _linkVariantName=linkVariantName ?? string.Empty;
        }
        /// <summary>
        /// Keeps the variant's case, e.g. "alt" gives "_alt", unlike the uppercased suffix in the
        /// string id.
        /// </summary>
        public string VariantSuffix
        {
            get { return toVariantSuffix(_linkVariantName); }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(Markup))
            {
                base.Render(writer);
                return;
            }

            // Markup is expected to be Base64 text; the decoded result is written without further
            // encoding.
            var incoming = Markup.Base64Decode();
            // Matching is case-sensitive and covers exactly the five tokens handled below, so each
            // match hits one case.
            var tokenRx = new Regex(@"\{Action(Id|Js|Text|ImageUrl|Variant)\}");

            var transformed = tokenRx.Replace(incoming, m =>
            {
                var spec = (IActiveClientControl) this;
                var replacement = m.ToString();
                switch (replacement)
                {
                    case "{ActionId}":
                        replacement = spec.ClientControlId;
                        break;
                    case "{ActionJs}":
                        replacement = spec.ClientActionJSFunction;
                        break;
                    case "{ActionText}":
                        replacement = GetFormattedText();
                        break;
                    case "{ActionImageUrl}":
                        replacement = GetImageFileName();
                        break;
                    case "{ActionVariant}":
                        replacement = _linkVariantName;
                        break;
                }

                return replacement;
            });

            writer.Write(transformed);
        }

        private static string toVariantSuffix(string variantName)
        {
            return !string.IsNullOrEmpty(variantName)
                ? "_" + variantName
                : string.Empty;
        }
        /// <summary>
        /// Example: id "CTL_X" with variant "alt" gives "CTL_X_ALT"; without a variant the id is
        /// returned unchanged.
        /// </summary>
        private static string toVariantStringId(string original, string variantName)
        {
            if (string.IsNullOrEmpty(variantName))
                return original;

            var suffix = toVariantSuffix(variantName);
            var variantStringId=original+suffix.ToUpperInvariant();
            return variantStringId;
        }
    }
}
