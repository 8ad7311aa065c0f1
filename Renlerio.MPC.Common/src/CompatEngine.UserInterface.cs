/*
 * Produces the configurator's user-interface payloads for the engine: filled-in text templates,
 * the Quick Action Bar HTML, message sets for categories and options, grouped UI actions, and
 * cached dialog settings. Text templates are filled by the property sheet in `_fps` and then
 * passed through WebCommon.PreserveSpaces. Both message builders clear the shared `_messageSet`
 * first and then fill it from categories, options or definition targets, so callers must read it
 * after each build. DelayRecalcContext collects options, categories, cell references and actions
 * during a batch and replays them in FinalRecalc, which recalculates the sheet before the
 * references are copied and again at the end. GetEngineResponse hands the engine to
 * EngineResponseBuilder to build a response describing the current UI state.
 */
namespace Renlerio.MPC.Common {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Text;
    using System.Web;
    using System.Xml.Linq;
    using FarPoint.Excel;
    using Microsoft.Data.SqlClient;
    using MoreLinq;
    using Newtonsoft.Json.Linq;
    using Renlerio.Common.Configuration.Settings;
    using Renlerio.Common.Utility;
    using Renlerio.MPC.Common.CalcEngine;
    using Renlerio.MPC.Common.Configurator;
    using Renlerio.MPC.Common.Controls;
    using Renlerio.Core.Utility;
    using Renlerio.MPC.Common.Integration;
    using Renlerio.Common.IO;
    using Renlerio.MPC.Common.RuntimeExtensibility;
    using Renlerio.MPC.Common.Rules;
    using Renlerio.MPC.Common.StateManagement;
    using Renlerio.MPC.Common.UI;
    using Renlerio.MPC.Common.Utility;
    using Renlerio.Common.Web;
    using Renlerio.Common.Xml;
    using Renlerio.Core.Utility.Xml;

    public sealed partial class CompatEngine : IDisposable, ICompatEngine {

        /// <summary>Parses a braced template.</summary>
        /// <param name="template">The template to parse, cannot be <c>null</c> or empty.</param>
        /// <param name="selection">The current selection.</param>
        /// <returns>The formatted text.</returns>
        public string PopulateTextTemplate(string template, Selection selection = null)
        {
            // The template is filled by the property sheet against the given selection, or with no
            // selection when the argument is omitted. The result then goes through the same space
            // handling as the status bar text.
            return WebCommon.PreserveSpaces(this._fps.PopulateTextTemplate(template, selection));
        }

        /// <summary>Builds the status bar text from the series status bar template.</summary>
        /// <returns>The formatted status bar text.</returns>
        public string BuildStatusBarText()
        {
            // Fills the series-level StatusBarTemplate with no selection, so only values that need
            // no selection context can resolve.
            return WebCommon.PreserveSpaces(this._fps.PopulateTextTemplate(CategoryOptionInfo.SeriesInfo.StatusBarTemplate, null));
        }

        /// <summary>
        /// Gives the same text as BuildStatusBarText, optionally XML-encoded so it can be embedded
        /// in an XML response.
        /// </summary>
        private string buildStatusBarText(bool xmlEncodeResponse)
        {
            var template = WebCommon.PreserveSpaces(this._fps.PopulateTextTemplate(CategoryOptionInfo.SeriesInfo.StatusBarTemplate, null));
            // When xmlEncodeResponse is false, the result is exactly what BuildStatusBarText
            // returns.
            return xmlEncodeResponse ? XmlCommon.XmlEncode(template) : template;
        }

        /// <summary>Generates payload of HTML widgets that describe the Quick Action Bar in the active configuration session.</summary>
        public string BuildQuickActionBarHTML()
        {
            // Two image roots are used below. Names starting with ':' resolve under the config
            // images folder, and all other names resolve under the site images folder with a
            // publish-set GUID prefix. Both are virtual paths so they can go straight into src
            // attributes.
            string siteImagesFolder = WebPath.GetPath(WebPathEntry.SiteImagesFolder, WebPathType.Virtual);
            string siteConfigImagesFolder = WebPath.GetPath(WebPathEntry.ConfigImagesFolder, WebPathType.Virtual);
            // Collects the widget markup. It is returned only if the control XML is found, decoded
            // and parsed. Every other path returns null.
            var htmlStructure = new System.Text.StringBuilder();
            // First throws InvalidOperationException when no publish set has this PublishSetId.
            // That exception is not caught here.
            var activePublishSet = MasterCacheUtil.GetPublishSets().First(x => x.Id == this.PublishSetId);
            // Physical path, because the template is read from disk with File.ReadAllText.
            var configScreenXmlFileName = WebPath.GetPath(WebPathEntry.SiteControlsFolder, activePublishSet.ConfigScreenTemplateFileName, WebPathType.Physical);
            // A missing template file falls through to the final return null.
            if (File.Exists(configScreenXmlFileName))
            {
                var configScreenXmlFileContents = File.ReadAllText(configScreenXmlFileName);
                // An empty template file also yields null.
                if (string.IsNullOrEmpty(configScreenXmlFileContents))
                {
                }
                else
                {
                    //find tag in xml file
                    var qabControlsStartString = @"QuickActionBarControls=";
                    // The name aside, this is an offset rather than an index. It is the 22
                    // characters of "QuickActionBarControls" plus 2 for '=' and the opening quote,
                    // which is 24. If the attribute starts at index 100, its value starts at 124.
                    var qabControlsEndIndex = "QuickActionBarControls".Length + 2;

                    // Only the first occurrence in the file is used. A template without the
                    // attribute returns null.
                    var qabControlsStartIndex = configScreenXmlFileContents.IndexOf(qabControlsStartString);
                    if (qabControlsStartIndex > -1)
                    {
                        // Searches for the closing quote from the start of the value. With the
                        // attribute at 100 and the closing quote at 140, the Substring below takes
                        // 140 - 100 - 24 = 16 characters.
                        var QabControlsEndIndex = configScreenXmlFileContents.IndexOf(@"""", qabControlsStartIndex + qabControlsEndIndex);
                        if (QabControlsEndIndex > -1)
                        {
                            // Any exception from the substring, Base64 decoding, XML parsing or
                            // widget rendering is caught below and logged. The whole bar then
                            // returns null instead of partial HTML.
                            try
                            {
                                var qabControlValues = configScreenXmlFileContents.Substring(
                                    qabControlsStartIndex + qabControlsEndIndex,
                                    QabControlsEndIndex - qabControlsStartIndex - qabControlsEndIndex);

                                // The attribute value holds UTF-8 XML encoded as Base64. Malformed
                                // Base64 throws FormatException, which the catch below handles.
                                var qabControlValuesAsString = Encoding.UTF8.GetString(Convert.FromBase64String(qabControlValues));

                                // An empty decoded payload returns null.
                                if (string.IsNullOrEmpty(qabControlValuesAsString))
                                {
                                }
                                else
                                {
                                    var controlTree = XDocument.Parse(qabControlValuesAsString);

                                    // Opens the wrapper div. It is closed only after every control
                                    // has been processed.
                                    htmlStructure.Append("<div class='xQABBtns'>");

                                    // Visits every descendant at any depth, in document order.
                                    // Macro elements nested inside buttons are visited as well,
                                    // but their names match none of the four type branches, so
                                    // they add no markup.
                                    foreach (var ctr in controlTree.Descendants("quickActionBarControls").Descendants())
                                    {
                                        // Controls are visible unless a visiblecondition resolves
                                        // to a false-like value.
                                        var isVisible = true;

                                        //types - label, image, separator, button
                                        var ctrType = ctr.Name.LocalName;

                                        var visibilityCondition = ctr.Attribute("visiblecondition")?.Value;
                                        if (!string.IsNullOrEmpty(visibilityCondition))
                                        {
                                            //get value, compare, true/false, 1/0
                                            var visibilityValue = string.Empty;
                                            try
                                            {
                                                // Resolves the condition expression to a property
                                                // value of this engine. On an exception the failure
                                                // is logged and the value stays empty, which hides
                                                // the control.
                                                visibilityValue = PropertyValuesHelper.GetCategoryPropertyValueFromCombo<string>(this, visibilityCondition);
                                            }
                                            catch (Exception ex)
                                            {
                                                Log.WriteException(ex, $"Quick Action Bar: Unable to get Visible Condition property value for {visibilityCondition}.");
                                            }
                                            // Hidden only for an empty value, "False" or "0". The
                                            // comparison is exact, so "True", "1" or lower-case
                                            // "false" all leave the control visible.
                                            if ((string.IsNullOrEmpty(visibilityValue) || visibilityValue == "False") || visibilityValue == "0")
                                            {
                                                isVisible = false;
                                            }
                                        }

                                        //get common props
                                        if (isVisible)
                                        {
                                            // Absent attributes come back as null because of
                                            // ?.Value. Every use below tolerates null except the
                                            // parse of imageheight.
                                            var controlName = ctr.Attribute("name")?.Value;
                                            var controlText = ctr.Attribute("text")?.Value;
                                            var controlSeriesFilter = ctr.Attribute("series")?.Value;
                                            var controlTooltip = ctr.Attribute("tooltiptext")?.Value;

                                            var controlImage = ctr.Attribute("image")?.Value;
                                            var controlImageMargin = ctr.Attribute("imagemargin")?.Value;
                                            var controlImageHeight = ctr.Attribute("imageheight")?.Value;

                                            var enabledCondition = ctr.Attribute("enabledcondition")?.Value;

                                            // Contains is a substring test on the raw filter text.
                                            // A filter "S1;S2" keeps the control for SeriesId
                                            // "S2". The continue skips only this control.
                                            if (!string.IsNullOrEmpty(controlSeriesFilter) && !controlSeriesFilter.Contains(this.SeriesId))
                                                continue;

                                            var controlImage_WithPath = string.Empty;
                                            // Example: ":logo.png" becomes
                                            // "{configImagesFolder}/logo.png" with every colon
                                            // removed, while "logo.png" becomes
                                            // "{siteImagesFolder}/{PublishSetGuid}_logo.png".
                                            if (!string.IsNullOrEmpty(controlImage))
                                            {
                                                //site overrides bundled files
                                                if (controlImage.StartsWith(":"))
                                                    controlImage_WithPath = $"{siteConfigImagesFolder}/{controlImage.Replace(":", "")}";
                                                else
                                                    controlImage_WithPath = $"{siteImagesFolder}/{this.PublishSetGuid}_{controlImage}";
                                            }

                                            // A label is a div with the caption in a span. When an
                                            // image exists, the div class switches to the WithIMG
                                            // variant and the span gets QABImageExistsWithText.
                                            if (ctrType == "label")
                                            {
                                                var imgString = string.Empty;
                                                var labelClass = string.Empty;
                                                var labelClassSettings = "xQAB_LabelDIV";
                                                if (!string.IsNullOrEmpty(controlImage_WithPath))
                                                {
                                                    imgString = $"<img src='{controlImage_WithPath}' class='xQAB_LabelIMG'>";
                                                    labelClassSettings = "xQAB_LabelDIVWithIMG";
                                                    labelClass = @" class='QABImageExistsWithText'";
                                                }
                                                // Every rendered element gets the id "qab_" plus the
                                                // control name, so client script can address it.
                                                htmlStructure.Append($"<div id='qab_{controlName}' title='{controlTooltip}' class='{labelClassSettings}'>{imgString}<span{labelClass}>{controlText}</span></div>");
                                            }

                                            // An image control with no image attribute produces no
                                            // markup.
                                            if (ctrType == "image" && !string.IsNullOrEmpty(controlImage_WithPath))
                                            {
                                                var imgHeight = "xQAB_Image_Standard";
                                                // The height class is chosen only when no margin is
                                                // given. Either a missing height or a height of 20
                                                // or less after removing "px" gives Small, so "16px"
                                                // gives Small and "24px" stays Standard. A
                                                // non-numeric height such as "1.5em" makes int.Parse
                                                // throw, and the whole bar returns null.
                                                if (string.IsNullOrEmpty(controlImageMargin))
                                                {
                                                    if (string.IsNullOrEmpty(controlImageHeight) || int.Parse(controlImageHeight?.Replace("px", "")) <= 20)
                                                        imgHeight = "xQAB_Image_Small";
                                                }
                                                else
                                                {
                                                    // The margin is normalized by trimming it and
                                                    // removing semicolons. It is kept only when it has
                                                    // exactly four space-separated parts. "2px 4px 2px
                                                    // 4px;" becomes "margin: 2px 4px 2px 4px;", while
                                                    // "2px" is dropped.
                                                    controlImageMargin = controlImageMargin.Trim().Replace(";", string.Empty);
                                                    if (controlImageMargin.Split(' ').Length == 4)
                                                    {
                                                        controlImageMargin = "margin: " + controlImageMargin + ";";
                                                    }
                                                    else
                                                        controlImageMargin = string.Empty;
                                                }

                                                var imgStyleTag = string.Empty;
                                                // Height gets "px" appended when it lacks that
                                                // suffix in any case, so "18" becomes "height: 18px"
                                                // and "18PX" is left as is.
                                                if (!string.IsNullOrEmpty(controlImageHeight))
                                                {
                                                    controlImageHeight = controlImageHeight.Trim();
                                                    if (!controlImageHeight.ToLower().EndsWith("px"))
                                                        controlImageHeight = controlImageHeight + "px";
                                                    imgStyleTag = "height: " + controlImageHeight;
                                                }

                                                // The style is the margin followed by the height.
                                                // The margin's trailing semicolon separates the two
                                                // declarations.
                                                htmlStructure.Append($"<img src='{controlImage_WithPath}' id='qab_{controlName}' title=\"{controlTooltip}\" class='{imgHeight}' style='{controlImageMargin + imgStyleTag}'>");
                                            }

                                            if (ctrType == "separator")
                                            {
                                                var cssFolder = WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual);
                                                // The separator image comes from the current theme's
                                                // folder under the site styles path, not from the
                                                // control's own image attribute.
                                                htmlStructure.Append($"<img id='qab_{controlName}' src='{cssFolder}/{ExpSettings.Site.UserInterface.Theme}/btnSep.png' class='xQAB_Separator'>");
                                            }

                                            if (ctrType == "button")
                                            {
                                                var img = string.Empty;
                                                var awesomebuttonClass = string.Empty;
                                                var onClickEvent = string.Empty;
                                                var openOnClickEvent = string.Empty;
                                                // Buttons are enabled unless an enabledcondition
                                                // resolves to a false-like value.
                                                var isEnabled = true;
                                                var cssClass_ToUse = "xQABButton";
                                                var cssClass_ToUse_Disabled = "xQABButtonDisabled";

                                                // Uses the same false-like rule as visiblecondition:
                                                // empty, "False" or "0". A disabled button is still
                                                // rendered, but with the disabled CSS class, a
                                                // "DISABLED" tooltip and no click handler, because
                                                // every macro branch below requires isEnabled.
                                                if (!string.IsNullOrEmpty(enabledCondition))
                                                {
                                                    var visibilityValue = string.Empty;
                                                    try
                                                    {
                                                        visibilityValue = PropertyValuesHelper.GetCategoryPropertyValueFromCombo<string>(this, enabledCondition);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Log.WriteException(ex, $"Quick Action Bar: Unable to get property value for {enabledCondition} inside BUTTON render.");
                                                    }
                                                    if ((string.IsNullOrEmpty(visibilityValue) || visibilityValue == "False") || visibilityValue == "0")
                                                    {
                                                        isEnabled = false;
                                                    }
                                                }

                                                // An image switches both the enabled and disabled
                                                // classes to the WithImage variants and marks the
                                                // caption span.
                                                if (!string.IsNullOrEmpty(controlImage_WithPath))
                                                {
                                                    img = $"<img src='{controlImage_WithPath}' class='xQAB_ButtonIMG'>";
                                                    cssClass_ToUse = "xQABButtonWithImage";
                                                    cssClass_ToUse_Disabled = "xQABButtonWithImageDisabled";
                                                    awesomebuttonClass = " class='QABImageExistsWithText'";
                                                }

                                                // The first child node is treated as the macro. Its
                                                // ToString is the element's XML markup, so the tests
                                                // below match on its start, as in "<openCategory
                                                // categoryID=\"C1\" />".
                                                var macroControl = ctr.FirstNode;
                                                if (macroControl != null && !string.IsNullOrEmpty(macroControl.ToString()))
                                                {
                                                    var macroFunction = macroControl.ToString();
                                                    var macroArgs = string.Empty;
                                                    // The cast throws InvalidCastException when the
                                                    // first child is text rather than an element. The
                                                    // outer catch handles it. XAttribute.ToString gives
                                                    // the form name="value", which the branches below
                                                    // strip back to the value.
                                                    var macroArgsNodes = ((XElement)ctr.FirstNode).FirstAttribute;
                                                    if (macroArgsNodes != null)
                                                    {
                                                        macroArgs = macroArgsNodes.ToString();
                                                    }

                                                    // The prefixes of the four macro types do not
                                                    // overlap, so at most one branch sets a handler.
                                                    if (isEnabled && macroFunction.StartsWith("<executeJavaScript"))
                                                    {
                                                        if (!string.IsNullOrEmpty(macroArgs))
                                                        {
                                                            // Removing the leading `javaScript="` and the final
                                                            // quote turns `javaScript="alert(1)"` into alert(1).
                                                            // Remaining double quotes are backslash-escaped. The
                                                            // triple braces emit literal braces, which gives
                                                            // onclick="return wrapCustomJS(function()
                                                            // {alert(1)});".
                                                            var javaScript = macroArgs.Replace("javaScript=\"", string.Empty);
                                                            javaScript = javaScript.Substring(0, javaScript.Length - 1).Replace("\"", "\\\"");
                                                            onClickEvent = $"onclick=\"return wrapCustomJS(function() {{{javaScript}}});\"";
                                                        }
                                                    }

                                                    if (isEnabled && macroFunction.StartsWith("<addOptions"))
                                                    {
                                                        if (!string.IsNullOrEmpty(macroArgs))
                                                        {
                                                            // optionIDs is a semicolon-separated list of option
                                                            // IDs, for example `optionIDs="A;B"`, which becomes
                                                            // "A;B".
                                                            var optionSelection = macroArgs.Replace("optionIDs=\"", string.Empty);
                                                            optionSelection = optionSelection.Substring(0, optionSelection.Length - 1);

                                                            if (!string.IsNullOrEmpty(optionSelection))
                                                            {
                                                                var addList = optionSelection.Split(';');
                                                                var addListJson = new StringBuilder();
                                                                addListJson.Append("[");
                                                                //current architecture only supports a simple array of value & cat pairs
                                                                foreach (string item in addList)
                                                                {
                                                                    try
                                                                    {
                                                                        var opt = this.CategoryOptionInfo.LoadOptionById(item);
                                                                        if (opt != null)
                                                                        {
                                                                            var optId = opt.ClientId;
                                                                            var optCatId = opt.Category.ClientId;
                                                                            // Each option is sent as its client ID and its
                                                                            // category's client ID, with props always null.
                                                                            addListJson.Append("{\"id\":\"" + optId + "\",\"cat\":\"" + optCatId + "\",\"props\":null},");
                                                                        }
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                        addListJson.Append("{\"id\":\"OPTION_NONEXISTENT\",\"cat\":\"OPTION_NONEXISTENT\",\"props\":null},");
                                                                    }
                                                                }
                                                                addListJson.Append("]");

                                                                var addListJsonString = addListJson.ToString();
                                                                // The result is "[]" only when nothing was appended,
                                                                // and then no handler is set. Otherwise the trailing
                                                                // comma left by the loop is removed:
                                                                // "[{...},{...},]" becomes "[{...},{...}]".
                                                                if (addListJsonString != "[]")
                                                                {
                                                                    addListJsonString = addListJsonString.Replace(",]", "]");
                                                                    // The JSON goes into JSON.parse inside single
                                                                    // quotes. The onclick attribute value itself is
                                                                    // unquoted.
                                                                    openOnClickEvent = $"onclick=JSUI.Configurator.addMultiple(JSON.parse('{addListJsonString}'))";
                                                                }
                                                            }
                                                        }
                                                    }


                                                    if (isEnabled && macroFunction.StartsWith("<openCategory"))
                                                    {
                                                        if (!string.IsNullOrEmpty(macroArgs))
                                                        {
                                                            // Strips `categoryID="` and the final quote to get
                                                            // the category ID.
                                                            var categorySelection = macroArgs.Replace("categoryID=\"", string.Empty);
                                                            categorySelection = categorySelection.Substring(0, categorySelection.Length - 1);
                                                            var foundCategory = CategoryOptionInfo.GetCategoryById(categorySelection);
                                                            var categoryClientId = foundCategory?.ClientId;

                                                            // A category that resolves to a client ID navigates
                                                            // there. Otherwise the raw configured ID is passed
                                                            // to displayCategoryNotFound for the client to
                                                            // report.
                                                            if (!string.IsNullOrEmpty(categoryClientId))
                                                            {
                                                                openOnClickEvent = $"onclick=\"expNavToCategory('{categoryClientId}')\"";
                                                            }
                                                            else
                                                            {
                                                                openOnClickEvent = $"onclick=displayCategoryNotFound('{categorySelection}')";
                                                            }
                                                        }
                                                    }

                                                    if (isEnabled && macroFunction.StartsWith("<popup"))
                                                    {
                                                        if (!string.IsNullOrEmpty(macroArgs))
                                                        {
                                                            // The url comes from the first attribute and the
                                                            // mode from the last, so the popup element's
                                                            // attribute order matters.
                                                            var url = macroArgs.Replace("url=\"", string.Empty);
                                                            url = url.Substring(0, url.Length - 1);

                                                            string modeArgs = ((XElement)ctr.FirstNode).LastAttribute.ToString();
                                                            var mode = modeArgs.Replace("mode=\"", string.Empty);
                                                            mode = mode.Substring(0, mode.Length - 1);
                                                            // The tooltip doubles as the dialog title. It is
                                                            // unprefixed here, because this branch runs only for
                                                            // enabled buttons.
                                                            openOnClickEvent = $"onclick=\"expShowGlobalDialog('{url}', '{mode}', '{controlTooltip}')\"";
                                                        }
                                                    }
                                                }


                                                // Example: "Add trim" becomes "DISABLED. Add trim"
                                                // on a disabled button, and a disabled button with
                                                // no tooltip shows just "DISABLED".
                                                if (!string.IsNullOrEmpty(controlTooltip))
                                                {
                                                    if (!isEnabled)
                                                        controlTooltip = "DISABLED. " + controlTooltip;
                                                }
                                                else
                                                {
                                                    if (!isEnabled)
                                                        controlTooltip = "DISABLED";
                                                }

                                                //text is optional for this type
                                                if (string.IsNullOrEmpty(img) && string.IsNullOrEmpty(controlText))
                                                {
                                                    // With no image and no text, the control name
                                                    // becomes the caption so the button is never blank.
                                                    controlText = ctr.GetAttrValue("name");
                                                }

                                                var cssClass = (isEnabled ? cssClass_ToUse : cssClass_ToUse_Disabled);

                                                // Both handler strings are appended, but at most one
                                                // of them is non-empty.
                                                htmlStructure.Append($"<div class='{cssClass}'><a id='qab_{controlName}' {onClickEvent}{openOnClickEvent} title='{controlTooltip}'>{img}<span{awesomebuttonClass}>{controlText}</span></a></div>");
                                            }
                                        }
                                    }

                                    htmlStructure.Append("</div>");

                                    var parsedControl = htmlStructure.ToString();
                                    return parsedControl;
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.WriteException(ex, "Failed to parse ConfigScreen ASCX.");
                            }

                        }
                    }
                }
            }

            // Reached when the file, its content, the attribute, the closing quote or the decoded
            // payload is missing or empty, or when any exception occurred.
            return null;
        }

        /// <summary>
        /// catClientId selects the scope. "0" means every category plus the definition messages, a
        /// comma-separated string means each listed category, and anything else means a single
        /// category.
        /// </summary>
        public void BuildCategoryMessageSet(string catClientId, bool errorsOnly, bool excludeNoMessagesResponse = false)
        {
            // Clears the set first so that it holds only this call's messages.
            this._messageSet.Clear();

            try
            {
                if ("0" == catClientId)
                {
                    foreach (UserCategory cat in this.CategoryOptionInfo.EnumCategories())
                        cat.PopulateMessageSet(this._messageSet, true, errorsOnly);

                    this.PopulateDefinitionMessageSet();
                }
                else if (catClientId.IndexOf(',') >= 0)
                {
                    string[] list = catClientId.Split(',');
                    foreach (string clientId in list)
                    {
                        var cat = this.CategoryOptionInfo.GetCategoryByClientId(clientId);
                        // An exception for any listed ID ends the whole loop. The catch then
                        // replaces everything gathered so far with the NOCATHELP message.
                        cat.PopulateMessageSet(this._messageSet, true, errorsOnly);
                    }
                }
                else
                {
                    var cat = this.CategoryOptionInfo.GetCategoryByClientId(catClientId);
                    cat.PopulateMessageSet(this._messageSet, false, errorsOnly);
                }

                // Unless HasMessagesToDisplay is true or the caller opted out, the general
                // no-issues message key is added so the panel is not empty.
                if (!HasMessagesToDisplay && !excludeNoMessagesResponse)
                    this._messageSet.Add(UIMessageType.General, ":GEN_MSG_NOISSUES");
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Unable to retrieve messages for the specified category: " + catClientId);
                // Clears the set before adding the error message, so a partial result is never
                // returned.
                this._messageSet.Clear();
                this._messageSet.Add(UIMessageType.General, ":GEN_ERR_NOCATHELP");
            }
        }

        public void BuildOptionMessageSet(string selectionId, bool excludeNoMessagesResponse = false)
        {
            this._messageSet.Clear();

            string optionId = string.Empty;

            try
            {
                // The option's client ID is taken from the selection ID. If this throws, optionId
                // is still empty in the log message below.
                optionId = Selection.ExtractOptionId(selectionId);

                var option = this.CategoryOptionInfo.GetOptionByClientId(optionId);
                option.PopulateMessageSet(this._messageSet, selectionId);

                // Write "You must select an option before adding" message if necessary
                int emptyRequiredMessageCount = this._messageSet.Messages.Count(m => m.Type == UIMessageType.Require && !m.Items.Any());
                if (HasMessagesToDisplay && emptyRequiredMessageCount > 0)
                {
                    this._messageSet.Add(UIMessageType.Require, ":GEN_ERR_OPTREQ");
                }
                else if (!HasMessagesToDisplay && !excludeNoMessagesResponse)
                    this._messageSet.Add(UIMessageType.General, ":GEN_MSG_NOISSUES");
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Unable to retrieve messages for the specified option: " + optionId);
                this._messageSet.Clear();
                this._messageSet.Add(UIMessageType.General, ":GEN_ERR_NOOPTHELP");
            }
        }

        /// <summary>
        /// Appends exclude and require messages for definition targets to the current set without
        /// clearing it, so it adds to whatever BuildCategoryMessageSet has gathered.
        /// </summary>
        public void PopulateDefinitionMessageSet()
        {
            foreach (var target in this.DefinitionTargets.Values)
            {
                // When `_hasErrors` is false, every excluded target is reported. When it is true,
                // only excluded targets that are still selected are reported.
                if (target.Excluded && (target.SelCount > 0 || !this._hasErrors))    // don't clear excludes if server side validation has errors
                    this._messageSet.Add(UIMessageType.Exclude, target.GetExcludedByRules(), target.Description, target.Id, target.ClientId, target.ParentClientId, target.TabId);

                // Likewise, with `_hasErrors` set, required targets are reported only while they
                // have no selection.
                if (target.Required && (target.SelCount == 0 || !this._hasErrors))
                    this._messageSet.Add(UIMessageType.Require, target.GetRequiredByRules(), target.Description, target.Id, target.ClientId, target.ParentClientId, target.TabId);
            }
        }

        /// <summary>
        /// True only for the three suggestion rule types: SuggestAdd, SuggestLink and
        /// SuggestRemove.
        /// </summary>
        static private bool isSuggestRule(RuleType ruleType)
        {
            return ruleType == RuleType.SuggestAdd || ruleType == RuleType.SuggestLink || ruleType == RuleType.SuggestRemove;
        }

        /// <summary>
        /// Drains UiActionQueue completely, grouping actions by category ID while keeping dequeue
        /// order within each group. An empty queue gives an empty dictionary, and afterwards the
        /// queue is empty.
        /// </summary>
        public Dictionary<string, ICollection<UIAction>> DequeueUiActions()
        {
            var dict = new Dictionary<string, ICollection<UIAction>>();

            while (this.UiActionQueue.Count > 0)
            {
                var (catId, action) = this.UiActionQueue.Dequeue();
                if (!dict.ContainsKey(catId))
                    dict[catId] = new List<UIAction>();

                dict[catId].Add(action);
            }

            return dict;
        }

        /// <summary>
        /// Sets and Input Helper element in UITemplateCache
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="propertyId"></param>
        /// <param name="value"></param>
        public void SetUITemplateCacheItem(string categoryId, string propertyId, InputHelperValueDialog value)
        {
            // The cache is created lazily on the first set.
            if (_uiTemplateCache == null)
                _uiTemplateCache = new Dictionary<string, InputHelperValueDialog>();

            // The key is the category and property IDs joined by a colon, so "C1" and "P2" give
            // "C1:P2". Setting the same pair again replaces the earlier dialog.
            var key = categoryId + ":" + propertyId;
            _uiTemplateCache[key] = value;

            // Debug.WriteLine is compiled only into DEBUG builds.
            System.Diagnostics.Debug.WriteLine("****** INPUT HELPER: {0}.{1} --> {2}", categoryId, propertyId, value.DataSource ?? "NO DATASOURCE");
        }

        /// <summary>
        /// Gets an Input Helper element in UITemplateCache or returns null
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="propertyId"></param>
        /// <returns></returns>
        public InputHelperValueDialog GetUITemplateCacheItem(string categoryId, string propertyId)
        {
            // Returns null when nothing was ever cached or the pair has no entry.
            if (_uiTemplateCache == null || _uiTemplateCache.Count == 0)
                return null;
            else
            {
                var key = categoryId + ":" + propertyId;
                return _uiTemplateCache.TryGetValue(key, out var result) ? result : null;
            }
        }

        public void SetOptionQueryTemplateCacheItem(string qid, OptionQueryDialogSettings value)
        {
            if (_optionQueryUITemplateCache == null)
                _optionQueryUITemplateCache = new Dictionary<string, OptionQueryDialogSettings>();

            // The settings are keyed by query ID alone, and a later set replaces the earlier one.
            _optionQueryUITemplateCache[qid] = value;

            System.Diagnostics.Debug.WriteLine("****** OPTION QUERY: {0} --> {1}", qid, value.DataSource ?? "NO DATASOURCE");
            // The message is passed as a lambda, so the string is built only if Spew invokes it.
            Spew.WriteLine(() => $"cc " +
                $"****** OPTION QUERY: {qid} --> {value.DataSource ?? "NO DATASOURCE"}");
        }

        public OptionQueryDialogSettings GetOptionQueryTemplateCacheItem(string qid)
        {
            if (_optionQueryUITemplateCache == null || _optionQueryUITemplateCache.Count == 0)
                return null;
            else
            {
                // Returns null for an unknown query ID, just as for a missing or empty cache.
                return _optionQueryUITemplateCache.TryGetValue(qid, out var result) ? result : null;
            }
        }

        /// <summary>Builds and returns a new EngineResponse instance, which describes the current state of the engine user interface (categories, options, etc.)</summary>
        /// <returns>The new instance of EngineResponse.</returns>
        public EngineResponse GetEngineResponse(bool replayChanges = false)
        {
            // A new builder is made on every call, so each response reflects the engine state at
            // the time of the call. replayChanges is carried onto the response.
            var status = new EngineResponseBuilder(this, replayChanges);
            return status.Build();
        }

        private static readonly Renlerio.RegexLib.WebConfig.RegConfigPostback _cfgPostback = new Renlerio.RegexLib.WebConfig.RegConfigPostback();
        /// <summary>
        /// Three accepted forward-state values, one of which is the empty string.
        /// </summary>
        private static readonly string[] _validForwardStates = new[] { "forward", "hold", "" };

        /// <summary>
        /// Picks the model constraint for auto-selection. It uses the named model's constraint when
        /// both auto-select IDs are set and that constraint exists. Otherwise it falls back to the
        /// series' only model constraint for the price list and effective date, and it returns null
        /// when both lookups fail.
        /// </summary>
        private Renlerio.Common.Configurator.ModelConstraint GetAutoSelectModelConstraint(ref (string autoSelectSeriesId, string autoSelectModelId, Renlerio.Common.Configurator.EffectiveSeriesModelConstraints constraints, EffectiveConfigurationDate ecd) state)
        {
            // The price list is resolved from SeriesId on every call, although only the fallback
            // lookup uses it.
            var priceList = Renlerio.Common.PriceListModelIdentifier.GetPriceList(this.SeriesId);
            var priceListId = priceList.Id;
            Renlerio.Common.Configurator.ModelConstraint constraint = default;
            // The (object) casts make these plain reference null checks. If the series or model ID
            // is null, or the named model has no constraint, the single-model lookup decides the
            // result.
            if (
            ((object)state.autoSelectSeriesId == null
            || (object)state.autoSelectModelId == null
            || !state.constraints.TryGetModelConstraint(this.SeriesId, state.autoSelectModelId, out constraint))
            && !state.constraints.TryGetOnlyModelConstraint(this.SeriesId, priceListId, state.ecd.EffectiveConfigDate, this.SeriesInfo.RestrictModelsByPriceList, out constraint))

            {
               // Both lookups failed, so any value written by a failed TryGet is discarded.
               constraint = null;
            }
            return constraint;
        }
        private void WriteAutoSnapshot(){
            // Records an automatic snapshot of the user state.
            this.UserState.Snapshots.Write(SnapshotType.Auto);
        }

        /// <summary>
        /// After a change, records an automatic snapshot so that undo and the configuration
        /// navigation show the new state.
        /// </summary>
        private void NeedsNavigationRefresh() => WriteAutoSnapshot();
        /// <summary>
        /// Applies the new price to the option and writes the resulting price into the property row
        /// at each selection's column. The price is formatted in the current UI culture, so 1234.5
        /// becomes "1234,5" under a German culture. Returns true only if at least one cell was
        /// written, so it is false for an unselected option.
        /// </summary>
        private bool UpdateOptionPrice(decimal newPrice, int row, UserOption option)
        {
            var updatedPrice = option.UpdatePrice(newPrice);
            var updated = false;
            if (option.SelCount > 0)
            {
                var text = updatedPrice.ToString(CultureInfo.CurrentUICulture);
                foreach (var selection in option.EnumSelections())
                {
                    this._fps.SetProperty(text, row, selection.Col);
                    updated = true;
                }
            }
            return updated;
        }
        private bool ApplyDynamicRange(UserCategory cat, NumericRangeKeyPair<double> dynamicRange, Selection sel)
        {
            // A null selection falls back to the sheet's value column.
            var column = sel?.Col ?? PropSheet.ColVal;
            // The stored value is clamped only when the range constraints actually changed.
            var changed = this.UpdateRangeConstraints(cat, dynamicRange.Range, sel);
            if (changed)
            {
                var property = cat.GetProperty(dynamicRange.Key.PropId);
                if (property != null)
                {
                    var propDecimal = (double)this.Fps.GetPropDecimal(property.Row, column);
                    // Clamps the current value to the range and writes it back only if it moved.
                    // With a range of 0 to 10, a value of 12 is written back as "10" using
                    // invariant culture.
                    var value = dynamicRange.Range.Constrain(propDecimal);
                    if (value.CompareTo(propDecimal) != 0)
                    {
                        this.Fps.SetProperty(value.ToString(CultureInfo.InvariantCulture), property.Row, column);
                    }
                }
            }
            return changed;
        }
        private bool ApplyDynamicRanges(UserCategory cat)
        {
            // Returns true if any dynamic range changed its constraints for any matching
            // selection.
            var changed = false;
            if (cat.HasActiveDynamicMinMaxRange)
            {
                foreach (var dynamicRange in cat.EnumDynamicRanges())
                {
                    // A selection matches a range when its option ID and instance ID match the
                    // range key. A null SelectionInstanceId makes GetValueOrDefault return 0, so
                    // the separate null test keeps such keys from matching selections with
                    // instance 0. The single & evaluates both sides.
                    foreach (var sel in from x in cat.EnumSelections()
                                        where string.Equals(x.Option.Id, dynamicRange.Key.OptionId)
                                        && x.InstanceId == dynamicRange.Key.SelectionInstanceId.GetValueOrDefault() &
                                        dynamicRange.Key.SelectionInstanceId != null
                                        select x)
                    {
                        if (this.ApplyDynamicRange(cat, dynamicRange, sel))
                        {
                            changed = true;
                        }
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Pairs a source cell (RefRow, RefCol) with a target cell (Row, Col). CalcDefaults copies
        /// the source value into the target.
        /// </summary>
        internal class DelayRecalcPropRef
        {
            public int RefRow;

            public int RefCol;

            public int Row;

            public int Col;
        }

        /// <summary>
        /// Defers compatibility updates, display-state refreshes and default-value copies until
        /// FinalRecalc, so one batch of changes is recalculated only once. Items are collected
        /// through the Add methods and processed only when FinalRecalc is called.
        /// </summary>
        public sealed class DelayRecalcContext
        {
            private readonly CompatEngine _engine;

            /// <summary>
            /// Options are keyed by ClientId, so adding the same option twice keeps the first
            /// instance.
            /// </summary>
            private readonly Dictionary<string, UserOption> _options;

            private readonly HashSet<IUserCategory> _categories;

            /// <summary>
            /// 100 is only the initial capacity, not a limit.
            /// </summary>
            private readonly List<CompatEngine.DelayRecalcPropRef> _propRefUpdates = new List<CompatEngine.DelayRecalcPropRef>(100);

            private readonly List<Action> _finalRecalcActions = new List<Action>(100);

            public DelayRecalcContext(CompatEngine engine)
            {
                this._engine = engine;
                this._options = new Dictionary<string, UserOption>();
                this._categories = new HashSet<IUserCategory>();
            }

            public void AddOption(UserOption userOption)
            {
                // Duplicates are ignored so that each option is updated once in FinalRecalc.
                if (!this._options.ContainsKey(userOption.ClientId))
                    this._options.Add(userOption.ClientId, userOption);
            }

            public void AddCategory(IUserCategory category)
            {
                this._categories.Add(category);
            }

            /// <summary>
            /// References keep the order they were added in, and duplicates are not removed. Copies
            /// run in that order, so a later copy to the same target wins.
            /// </summary>
            public void AddPropRef(int rRef, int cRef, int r, int col)
            {
                var propRef = new CompatEngine.DelayRecalcPropRef()
                {
                    RefRow = rRef,
                    RefCol = cRef,
                    Row = r,
                    Col = col
                };
                this._propRefUpdates.Add(propRef);
            }

            /// <summary>
            /// Copies each source cell into its target. Date, time and timespan-days rows are
            /// rewritten as a sortable "s" timestamp with "Z" appended and passed with the row's
            /// data type. A missing date value becomes an empty string, and every other row type
            /// copies the unformatted text.
            /// </summary>
            public void CalcDefaults()
            {
                var fps = this._engine.Fps;
                foreach (var item in this._propRefUpdates)
                {
                    // The source row's type decides how the value is copied.
                    var dataType = fps.RowDataType(item.RefRow);
                    if (PropSheetFlag.RowPropertyTimespanDays == dataType || PropSheetFlag.RowPropertyDate == dataType || PropSheetFlag.RowPropertyTime == dataType)
                    {
                        var propDateTime = fps.GetPropDateTime(item.RefRow, item.RefCol);
                        fps.SetProperty(!propDateTime.HasValue ? string.Empty : propDateTime.Value.ToString("s") + "Z", item.Row, item.Col, dataType);
                    }
                    else
                    {
                        fps.SetProperty(fps.GetPropTextUnformatted(item.RefRow, item.RefCol), item.Row, item.Col);
                    }
                }
            }

            /// <summary>
            /// Order matters. The sheet is recalculated first so that source cells are current,
            /// then defaults are copied. Compatibility and display states are updated next,
            /// categories are marked initialized, the sheet is recalculated again, and the deferred
            /// actions run last so they see final values.
            /// </summary>
            public void FinalRecalc()
            {
                var fps = this._engine.Fps;
                if (this._propRefUpdates.Count > 0)
                {
                    // The first recalculation runs only in Forward edit mode or once loading is
                    // complete. Defaults are copied in either case.
                    if (this._engine.EditMode == ConfigEditMode.Forward || this._engine.LoadComplete)
                        fps.Recalculate();

                    this.CalcDefaults();
                }
                // Compatibility is updated once for all collected options, in a single list.
                this._engine.UpdateCompatibility(this._options.Values.ToList<UserOption>(), false);
                foreach (var option in this._options.Values)
                {
                    // Display states are refreshed only for categories that have them, for each
                    // selection of each collected option.
                    if (option.Category.HasOptionDisplayState)
                    {
                        foreach (var item in option.EnumSelections())
                        {
                            item.UpdateDisplayState();
                        }
                    }
                    if (option.Category.HasChildControlDisplayState)
                    {
                        foreach (var sel in option.EnumSelections())
                        {
                            sel.UpdateChildControlDisplayState();
                        }
                    }
                }
                // Each collected category is cast to UserCategory. Another IUserCategory
                // implementation would make the cast throw InvalidCastException.
                foreach (UserCategory category in this._categories)
                {
                    category.PropsInitialized = true;
                }
                fps.Recalculate();
                foreach (var finalRecalcAction in this._finalRecalcActions)
                {
                    // Null entries are skipped by the null-conditional call.
                    finalRecalcAction?.Invoke();
                }
            }

            internal void AddFinalRecalcAction(Action setPropAction)
            {
                this._finalRecalcActions.Add(setPropAction);
            }
        }

        private partial class EngineResponseBuilder
        {
            private readonly CompatEngine _engine;
            private readonly Renlerio.MPC.Common.Imaging.ImagingManager _imagingManager;
            private readonly EngineResponse _response;
            
            public EngineResponseBuilder(CompatEngine engine, bool replayChanges = false)
            {
                this._engine = engine;
                // Gets the imaging manager for the engine's current publish set.
                this._imagingManager = Renlerio.MPC.Common.StateManagement.MasterCacheUtil.GetImagingManager(this._engine.PublishSetInfo.Identifier);
                // The response wraps the engine, with ReplayChanges set from the constructor
                // argument.
                this._response = new EngineResponse(_engine) { ReplayChanges = replayChanges };
            }            
        }
    }
}
