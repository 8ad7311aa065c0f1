/*
 * Renders a clickable link control whose markup depends on Appearance, while each subclass
 * supplies the script that runs on click. Render builds one fluent element for the chosen
 * appearance and writes it once at the end. Each element carries the id from the explicit
 * ClientControlId implementation, the class from ClassName, the subclass's onclick script, and
 * every entry of the control's Attributes. Image appearances resolve ImageFileName under the
 * click-through image path. The constructor sets Text and Appearance, and Appearance can be
 * changed later through its public setter.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.UI.Components;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public abstract class SimpleLinkBase : FormattedLabelBase, IActiveClientControl
    {
        /// <summary>
        /// Read only by the Image and ImageAndText branches, through getImageFileName; this class
        /// never assigns it.
        /// </summary>
        protected string ImageFileName;
        /// <summary>
        /// Read only in Render for the class attribute, which every branch marks UnlessNoValues;
        /// this class never assigns it.
        /// </summary>
        protected string ClassName;

        public ButtonAppearance Appearance { get; set; }
        /// <summary>
        /// Evaluated during Render and written as the onclick value in every branch; for example,
        /// SelectModelLink returns an alert call when its series source is empty.
        /// </summary>
        public abstract string ClientActionJSFunction { get; }

        string IActiveClientControl.ClientControlId
        {
            // The client id falls back in order: explicit option id, then the option control's id,
            // then this control's ClientID. For example, an option id of 42 gives "C42:LNK".
            get { return $"C{OptionControlId ?? OptionControl?.ControlId ?? this.ClientID}:LNK"; }
        }

        /// <summary>
        /// Subclasses pass their display text and starting appearance here; SelectModelLink passes
        /// a cached string and Button.
        /// </summary>
        protected SimpleLinkBase(string text, ButtonAppearance buttonAppearance)
        {
            Text = text;
            Appearance = buttonAppearance;
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // The cast is needed because ClientControlId is implemented explicitly and cannot be
            // reached through this directly.
            var activeSpec = (IActiveClientControl)this;

            FluentHtmlElement linkHtml;
            // Each appearance renders a different element: a button input, a clickable img, an
            // anchor with a background image, an empty graphical anchor, or by default an anchor
            // that wraps the base label render.
            switch (Appearance)
            {
                case ButtonAppearance.Button:
                    {
                        // The formatted text goes into value because an input element has no
                        // content.
                        linkHtml = "input"
                            .AsHtmlElement()
                                .Having("id".AsAttribute().WithValue(activeSpec.ClientControlId))
                                .Having("class".AsAttribute().WithValue(ClassName).UnlessNoValues())
                                .Having("onclick".AsAttribute().WithValue(activeSpec.ClientActionJSFunction))
                                .Having("type".AsAttribute().WithValue("button"))
                                .Having("value".AsAttribute().WithValue(GetFormattedText))
                                .HavingAll(RenderAttributes);
                        break;
                    }
                case ButtonAppearance.Image:
                    {
                        // Image mode shows the text only as a title tooltip.
                        linkHtml = "img"
                            .AsHtmlElement()
                                .Having("id".AsAttribute().WithValue(activeSpec.ClientControlId))
                                .Having("class".AsAttribute().WithValue(ClassName).UnlessNoValues())
                                .Having("src".AsAttribute().WithValue(getImageFileName()))
                                .Having("onclick".AsAttribute().WithValue(activeSpec.ClientActionJSFunction))
                                .Having("style".AsAttribute().WithValue("cursor:pointer"))
                                .Having("title".AsAttribute().WithValue(GetFormattedText))
                                .HavingAll(RenderAttributes);
                        break;
                    }
                case ButtonAppearance.ImageAndText:
                    {
                        // The text becomes the anchor's content and the image becomes a
                        // background, so the style attribute gets both the cursor value and the
                        // url value.
                        linkHtml = "a"
                            .AsHtmlElement()
                                .Having("href".AsAttribute())
                                .Having("showimage".AsAttribute())
                                .Having("id".AsAttribute().WithValue(activeSpec.ClientControlId))
                                .Having("class".AsAttribute().WithValue(ClassName).UnlessNoValues())
                                .Having("onclick".AsAttribute().WithValue(activeSpec.ClientActionJSFunction))
                                .Having("display".AsAttribute().WithValue("button"))
                                .Having("style".AsAttribute().WithValue("cursor:pointer;").WithValue("background-image:url('" + getImageFileName() + "');"))
                                .HavingAll(RenderAttributes)
                                .WithPureContent(GetFormattedText);
                        break;
                    }
                case ButtonAppearance.Graphical:
                    {
                        // This anchor has no content and no image, so its look comes only from the
                        // class and the pass-through attributes.
                        linkHtml = "a"
                            .AsHtmlElement()
                                .Having("href".AsAttribute())
                                .Having("id".AsAttribute().WithValue(activeSpec.ClientControlId))
                                .Having("class".AsAttribute().WithValue(ClassName).UnlessNoValues())
                                .Having("onclick".AsAttribute().WithValue(activeSpec.ClientActionJSFunction))
                                .HavingAll(RenderAttributes);
                        break;
                    }
                default:
                    {
                        // The default case nests the label's own render output inside the anchor.
                        linkHtml = "a"
                            .AsHtmlElement()
                                .Having("href".AsAttribute())
                                .Having("id".AsAttribute().WithValue(activeSpec.ClientControlId))
                                .Having("class".AsAttribute().WithValue(ClassName).UnlessNoValues())
                                .Having("onclick".AsAttribute().WithValue(activeSpec.ClientActionJSFunction))
                                .HavingAll(RenderAttributes)
                                .WithPureContent(_ => base.Render(writer));
                        break;
                    }
            }

            // The element is written once after the switch, so every branch must assign linkHtml
            // before it breaks.
            writer.RenderElement(linkHtml);
        }

        /// <summary>
        /// Every entry in the control's Attributes collection is passed through to the rendered
        /// element.
        /// </summary>
        protected virtual IEnumerable<FluentXmlAttribute> RenderAttributes()
        {
            // Each branch passes this method to HavingAll as a method group rather than calling
            // it, just as GetFormattedText is passed for the text.
            foreach(string key in Attributes.Keys)
                yield return key.AsAttribute().WithValue(Attributes[key]);
        }

        private string getImageFileName()
        {
            // The result is used both as the img src and inside the background-image url.
            return Common.Integration.WebPath.GetPath(WebUserPathEntry.ClickThruImages, ImageFileName);
        }
    }
}
