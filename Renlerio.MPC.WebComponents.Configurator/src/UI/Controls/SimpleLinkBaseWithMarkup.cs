/*
 * Renders a link control either through the inherited rendering or, when Markup is set, from a
 * Base64-encoded HTML template filled from this control. The decoded template has each {ActionId},
 * {ActionJs}, {ActionText}, {ActionImageUrl} and {ActionVariant} token replaced by the control's
 * client id, click script, formatted text, resolved image path or an empty string.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public abstract class SimpleLinkBaseWithMarkup : SimpleLinkBase
    {
        protected SimpleLinkBaseWithMarkup(string text, ButtonAppearance buttonAppearance)
            : base(text, buttonAppearance)
        {
        }

        public string Markup { get; set; }

        protected string GetImageFileName()
        {
            // Resolves ImageFileName against the user path as an image path.
            return WebPath.GetPath(WebUserPathEntry.UserPath, ImageFileName, WebPathType.ImagePath);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // A null or empty Markup falls back to the inherited rendering.
            if (string.IsNullOrEmpty(Markup))
            {
                base.Render(writer);
                return;
            }

            var text = Markup.Base64Decode();
            // The pattern matches only these five braced names, so "{ActionId}" becomes the client
            // id while text such as "{Other}" is left unchanged.
            var regex = new Regex(@"{Action(Id|Js|Text|ImageUrl|Variant)}");
            var formatted = regex.Replace(text,
                m =>
                {
                    IActiveClientControl ctrl = this;

                    // ReSharper disable once ImplicitlyCapturedClosure
                    string result = m.ToString();
                    switch (result)
                    {
                        case "{ActionId}":
                            result = ctrl.ClientControlId;
                            break;
                        case "{ActionJs}":
                            result = ctrl.ClientActionJSFunction;
                            break;
                        case "{ActionText}":
                            result = GetFormattedText();
                            break;
                        case "{ActionImageUrl}":
                            result = GetImageFileName();
                            break;
                        case "{ActionVariant}":
                            // An {ActionVariant} token is removed from the output.
                            result = string.Empty;
                            break;
                    }

                    return result;
                });

            writer.Write(formatted);
        }
    }
}
