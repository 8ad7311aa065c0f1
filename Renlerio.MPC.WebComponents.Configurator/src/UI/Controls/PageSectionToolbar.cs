/*
 * Builds the toolbar at the top of a section as a tree of fluent HTML elements and writes it to
 * the HtmlTextWriter in one call at the end. The tree holds an optional caption span and an inner
 * button div. For users who can edit, it adds an add-option popup button, caller-supplied content,
 * a search box and a spreadsheet upload button, each only when its condition holds. Then each
 * configured link becomes an anchor whose onclick script depends on the link type. Category links
 * are mapped to client ids, and option-query links have their JSON settings cached in the engine
 * under a new GUID that the script passes back.
 */
using Renlerio.MPC.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.Common.Controls;
using Renlerio.Common.Utility;
using System.Collections.Concurrent;
using Renlerio.MPC.Common.UI.Components;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.Security;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using static Renlerio.MPC.Common.UI.Components.FluentExtensions;

#pragma warning disable CS0618

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Contains methods to render a "toolbar" for the top of the page.
    /// </summary>
    public static class PageSectionToolbar
    {
        public static void Render(HtmlTextWriter writer, CompatEngine engine, UserState userState, UserAccess userAccess, PopupSettings ps, ToolbarSettings tbs, string sectionId, string publishSetPrefix, LocalizableTokenStringData locData)
        {
            // The public overload passes no category id, no upload button, no search box and no
            // extra content, and always asks for the fixed layout.
            Render(writer, engine, userState, userAccess, ps, tbs, sectionId, publishSetPrefix, locData, null, false, null, true, null);
        }

        internal static void Render(HtmlTextWriter writer, CompatEngine engine, UserState userState, UserAccess userAccess, PopupSettings ps, ToolbarSettings tbs, string sectionId, string publishSetPrefix, LocalizableTokenStringData locData, string catId, bool showUploadButton, CategorySearchBox csb, bool fixedToolbar, IEnumerable<FluentHtmlElement> additionalContent)
        {
            // Every localizable link part (tooltip, text, URL) goes through locData before it is
            // used.
            string resolveLoc(string linkPart) => locData.Resolve(linkPart);

            // Assigned inside the element expression below so that later steps can keep adding
            // buttons to the inner div through this variable. The tree is only written out at the
            // end of Render, after all of them are added.
            FluentHtmlElement toolbarButtons;

            // The fixed class and the fixed-toolbar attribute come together from fixedToolbar. The
            // caption span is only built when ToolbarText is non-empty.
            var element = "div".AsHtmlElement()
                .Having("class".AsAttribute("xRgnTb" + (fixedToolbar ? " fixed" : string.Empty)))
                .Having("fixed-toolbar".AsAttribute().If(fixedToolbar))
                .WithContent(Conditional.From<FluentHtmlElement>(() =>
                    "span".AsHtmlElement()
                        .Having("class".AsAttribute("xRgnTbCaption"))
                        .WithContent(locData.Resolve(tbs.ToolbarText)))
                    .If(!string.IsNullOrEmpty(tbs.ToolbarText)))
                .WithContent(toolbarButtons = "div".AsHtmlElement()
                    .Having("class".AsAttribute("xTbBtns")));

            // Only editors see these items, in this order: the popup add button (when ps is set
            // and its display mode is Toolbar), additionalContent, the search box, and the upload
            // button (when requested and catId is not null).
            if (userAccess.CanEdit())
            {
                toolbarButtons
                    .WithContent(Conditional.From<FluentHtmlElement>(() =>
                        "a".AsHtmlElement()
                            .Having("onclick".AsAttribute("return expInvokeCategoryPopup('" + sectionId + "');"))
                            .WithContent("img".AsHtmlElement()
                                .Having("src".AsAttribute(WebPath.GetPath(WebUserPathEntry.BrandStyle, WebPathType.Relative) + "/btnNew.png")))
                            .WithContent("span".AsHtmlElement()
                                .WithContent(locData.Resolve(ps.AddOptionText))))
                        .If(ps != null && WebPopupDisplayMode.Toolbar == ps.DisplayMode))
                    .WithAllContent(additionalContent)
                    .WithPureContent(Conditional.From<TextWriter>(sw =>
                        {
                            // Emitted only when a search box was given, is visible and is placed
                            // on the toolbar.
                            csb.EmitHtml(writer, sectionId, locData);
                        })
                        .If(csb != null && csb.Visible && SearchBoxPlacement.Toolbar == csb.Placement))
                    .WithContent(Conditional.From<FluentHtmlElement>(() =>
                        "a".AsHtmlElement()
                            .Having("onclick".AsAttribute("return expShowWebUploader('" + catId + "');"))
                            .WithContent("img".AsHtmlElement()
                                .Having("src".AsAttribute(WebPath.GetPath(WebUserPathEntry.BrandStyle, WebPathType.Relative) + "/iconImportSpreadsheet.png")))
                            .WithContent("span".AsHtmlElement()
                                .WithContent(locData.Strings["BT_CT_WUP"])))
                        .If(showUploadButton && catId != null));
            }

            // Each link becomes an anchor whose onclick attribute is created empty and kept in
            // onClickAttr, so the switch below can fill in its script by link type. Title, image
            // and text parts are added only when their values are non-empty.
            foreach (var link in tbs.Links)
            {
                FluentXmlAttribute onClickAttr;
                FluentHtmlElement anchor;

                toolbarButtons.WithContent(anchor = "a".AsHtmlElement()
                    .Having(onClickAttr = "onclick".AsAttribute())
                    .Having(Conditional.From<FluentXmlAttribute>(() =>
                        "title".AsAttribute(resolveLoc(link.ToolTip)))
                        .If(!string.IsNullOrEmpty(link.ToolTip)))
                    .WithContent(Conditional.From<FluentHtmlElement>(() =>
                        "img".AsHtmlElement()
                            .Having("src".AsAttribute(ControlHelper.GetImageUrl(link.ImageUrl, publishSetPrefix, locData.Callback))))
                        .If(!string.IsNullOrEmpty(link.ImageUrl)))
                    .WithContent(Conditional.From<FluentHtmlElement>(() =>
                        "span".AsHtmlElement()
                            .WithContent(resolveLoc(link.Text)))
                        .If(!string.IsNullOrEmpty(link.Text))));

                // What the resolved URL holds depends on the type: a plain address, a script body,
                // a category ID or a JSON option-query definition.
                string linkUrl = resolveLoc(link.Url);

                switch (link.Type)
                {
                    case LinkType.AddOption:
                        // Single quotes are replaced with &apos; so the value does not end the
                        // JavaScript string literal; a null URL leaves the argument empty.
                        onClickAttr.WithValue("return addOptionDirect('" + linkUrl?.Replace("'", "&apos;") + "');");
                        break;

                    case LinkType.JavaScript:
                        // The resolved URL is placed as the body of an anonymous function, so it
                        // has to be JavaScript statements.
                        onClickAttr.WithValue("return wrapCustomJS(function() {" + linkUrl + "});");
                        break;

                    case LinkType.ModalPopup:
                        onClickAttr.WithValue("return linkModal('" + linkUrl + "');");
                        break;

                    case LinkType.OverlayPopup:
                        onClickAttr.WithValue("return linkOverlay('" + linkUrl + "');");
                        break;

                    case LinkType.OpenCategory:
                        // The configured category ID is translated to its client ID, which is
                        // empty when the lookup fails.
                        onClickAttr.WithValue("return expNavToCategory('" + getCatClientId(linkUrl, userState) + "');");
                        break;

                    case LinkType.OptionHelper:
                    case LinkType.OptionQuery:
                        // Uses the engine passed to Render, or the user state's engine when that
                        // is null. The section id serves as the client id of the category the
                        // query is tied to.
                        onClickAttr.WithValue("return expShowOptionQuery('" + getOptionQueryId(linkUrl, engine ?? userState.CompatEngineGraph.CompatEngine, sectionId) + "');");
                        break;

                    case LinkType.NewWindow:
                    // NewWindow and any type not listed open the resolved URL in a new browser
                    // window through href and target, leaving the onclick attribute without a
                    // value.
                    default:
                        anchor
                            .Having("href".AsAttribute(resolveLoc(link.Url)))
                            .Having("target".AsAttribute("_blank"));

                        break;
                }
            }

            writer.RenderElement(element);
        }

        /// <summary>
        /// Looks up the category by ID with a null-safe access. A missing category or empty client
        /// id is logged, and an empty string is returned so the generated call gets ''.
        /// </summary>
        private static string getCatClientId(string categoryId, UserState userState)
        {
            var catInfo = userState.CompatEngineGraph.CompatEngine.CategoryOptionInfo;

            string catClientId = catInfo.GetCategoryById(categoryId)?.ClientId;
            if (string.IsNullOrEmpty(catClientId))
            {
                Log.WriteError("Category ID \"" + categoryId + "\" does not have a corresponding client ID; unable to resolve category for toolbar.");
            }

            return catClientId ?? string.Empty;
        }

        /// <summary>
        /// Deserializes the link's JSON into dialog settings and ties them to the category whose
        /// client id is catClientId. It then stores them in the engine's option-query cache under a
        /// fresh GUID and returns that GUID for the client script. When deserialization yields
        /// null, nothing is cached and null is returned, which becomes an empty argument once
        /// concatenated into the onclick text.
        /// </summary>
        private static string getOptionQueryId(string optionQueryJson, CompatEngine engine, string catClientId)
        {
            string optionQueryId = null;

            try
            {
                var query = Serializer.FromJsonString<OptionQueryDialogSettings>(optionQueryJson, null);
                if (query != null)
                {
                    optionQueryId = Guid.NewGuid().ToString();
                    query.AssociatedUiCategoryId = engine.CategoryOptionInfo.GetCategoryByClientId(catClientId).Id;

                    engine.SetOptionQueryTemplateCacheItem(optionQueryId, query);
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, the category lookup or caching is logged with the
                // raw JSON instead of stopping the toolbar from rendering.
                Log.WriteException(ex, "Unable to parse JSON string for OptionQueryDialogSettings:\r\n\r\n" + optionQueryJson);
            }

            return optionQueryId;
        }
    }
}
