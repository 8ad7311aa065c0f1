/*
 * Renders one configurator page section at ASP.NET render time. For full pages it writes a
 * page-type header and an xPage wrapper. On the initial load it adds the view regions and an
 * optional tab strip, then the section bodies built by addSectionContents, and last any registered
 * script blocks. Child controls are created inside Render itself: header children are rendered and
 * then cleared before content children are added. Each child render is wrapped so that a failing
 * control is logged instead of aborting the page. The finally block closes the wrapper and writes
 * scripts even after an early return or an escaping exception.
 */
using System.Collections.Generic;
using System.Web.UI;
using Renlerio.Core.Network;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Core.Utility;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    internal sealed class PageSection : TemplateControl
    {
        /// <summary>
        /// Page definition that drives every rendering decision here: page type, flags, tabs and
        /// the sections to load.
        /// </summary>
        private readonly UIDefn _uiDefn;
        /// <summary>
        /// Created lazily by RegisterScriptBlock and stays null when no script was registered,
        /// which the finally block in Render checks before writing scripts.
        /// </summary>
        private CaseInsensitiveDictionary<string> _scripts;

        public PageSection(UIDefn uiDefn)
        {
            _uiDefn = uiDefn;
        }

        internal void RegisterScriptBlock(string key, string script)
        {
            // Keys compare case-insensitively, so registering "Init" and then "init" keeps only
            // the second script; only blocks registered before Render runs are written.
            _scripts = _scripts ?? new CaseInsensitiveDictionary<string>();
            _scripts[key] = script;
        }

        /// <summary>
        /// Renders the section, interleaving tabstrip markup as needed for multi-tab
        /// layouts. Contents are wrapped in appropriate divs and scripts are rendered
        /// where appropriate. This method also handles assignment of control properties, catching
        /// any errors and logging them when they occur.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            try
            {
                // True only on the initial load of a full page or of a pop-out window. Example: an
                // initial load with CategoriesOnly true and no pop-out gives false, so neither
                // view regions nor tabs are written.
                bool firstLoad = _uiDefn.IsInitialLoad
                                 && (!_uiDefn.CategoriesOnly || _uiDefn.IsForPopOutWindow);

                if (!_uiDefn.CategoriesOnly)
                {
                    // Adds at most one header control chosen by page type; the loop below renders
                    // it.
                    addSectionHeader();

                    // header markup rendered in this section
                    foreach (Control child in Controls)
                    {
                        try
                        {
                            child.RenderControl(writer);
                        }
                        catch (System.Exception e)
                        {
                            Log.WriteException(e, "Unable to render control in page section: " + child);
                        }
                    }

                    // Removes the header children so the content loop below does not render them a
                    // second time.
                    Controls.Clear();
                }

                if (!_uiDefn.CategoriesOnly)
                {
                    // Opens the page wrapper; its closing tag is written in the finally block
                    // under the same CategoriesOnly test.
                    writer.Write("<div class=xPage");
                    if (_uiDefn.Settings.HidePageTitle)
                    {
                        // Extra class marking the page as having its title hidden.
                        writer.Write(" notitle");
                    }

                    writer.Write(">");
                }

                if (firstLoad)
                {
                    writer.Write("<div id=topViewRgn class=viewRgn></div>");
                    writer.Write("<div id=userViewRgn class=viewRgn></div>");

                    // Tabs appear only when requested and outside a pop-out window; the same test
                    // later decides whether one or two divs are closed after the contents.
                    if (_uiDefn.RenderTabs && !_uiDefn.IsForPopOutWindow)
                    {
                        writer.Write("<div id=defaultViewRgnParent>");
                        writer.Write("<div id=pgTabs class=tab-control>");
                        foreach (var tab in _uiDefn.ConfigTabs)
                        {
                            // Hidden tabs keep their markup but get display:none, and an empty
                            // description becomes a non-breaking space so the tab still has
                            // content.
                            string displayStyle = tab.IsHidden ? " style=\"display:none;\"" : string.Empty;
                            string label = string.IsNullOrEmpty(tab.Description) ? "&nbsp;" : tab.Description;
                            string tabClass = "tab-item tab-item-top";

                            if (tab.IsError)
                            {
                                tabClass += " error";
                            }

                            // Only the current tab gets the selected class and the loaded
                            // attribute. Example: tab T2 in error and current renders <a id=pgT2
                            // class='tab-item tab-item-top error selected' loaded
                            // tabid=T2>label</a>.
                            if (tab.Id.AreEqual(_uiDefn.CurrentTabId))
                            {
                                writer.Write($"<a id=pg{tab.Id} class='{tabClass} selected' loaded tabid={tab.Id}{displayStyle}>{label}</a>");

                            }
                            else
                            {
                                writer.Write($"<a id=pg{tab.Id} class='{tabClass}' tabid={tab.Id}{displayStyle}>{label}</a>");
                            }
                        }

                        writer.Write("</div>");
                        // The default view region sits inside defaultViewRgnParent, after the tab
                        // strip that was just closed.
                        writer.Write("<div id=defaultViewRgn class='viewRgn siblingPageViewRgn' onscroll=expScroll(this)>");
                    }
                    else
                    {
                        writer.Write("<div id=defaultViewRgn class=viewRgn onscroll=expScroll(this)>");
                    }
                }

                // Content controls are added only now, after the header children were cleared, so
                // the loop renders just the section bodies.
                addSectionContents();
                foreach (Control child in Controls)
                {
                    try
                    {
                        child.RenderControl(writer);
                    }
                    catch (System.Exception e)
                    {
                        Log.WriteException(e, "Unable to render control in page section: " + child);
                    }
                }

                // Later loads render contents only; returning here still runs the finally block.
                if (!firstLoad) { return; }

                if (_uiDefn.RenderTabs && !_uiDefn.IsForPopOutWindow)
                {
                    // Closes defaultViewRgn and then defaultViewRgnParent; the else branch opened
                    // only defaultViewRgn.
                    writer.Write("</div>");
                    writer.Write("</div>");
                }
                else
                {
                    writer.Write("</div>");
                }

                // The bottom region is written inside the xPage wrapper, which the finally block
                // closes.
                writer.Write("<div id=bottomViewRgn class=\"viewRgn\"></div>");
            }
            finally
            {
                if (!_uiDefn.CategoriesOnly)
                {
                    writer.Write("</div><div class=xPageSpc></div>");
                }

                if (_scripts != null)
                {
                    // Scripts are written after all section markup, one per registered key.
                    foreach (KeyValuePair<string, string> scriptBlock in _scripts)
                    {
                        writer.Write(scriptBlock.Value);
                    }
                }
            }
        }

        private void addSectionHeader()
        {
            RenlerioCustomControl control = RenlerioCustomControl.None;
            // Page types without a case, such as READONLY or ACCESSDENIED, keep None, and no
            // header control is added.
            switch (_uiDefn.PageType)
            {
                case "LINEITEMSEL":
                    control = RenlerioCustomControl.SelectLineItemHeader;
                    break;
                case "MODELSELECTOR":
                    control = RenlerioCustomControl.CustomModelSelectorHeader;
                    break;
                case "SERIES":
                    control = RenlerioCustomControl.SeriesHeader;
                    break;
                case "MODEL":
                    control = RenlerioCustomControl.ModelHeader;
                    break;
                case "CONFIG":
                    control = RenlerioCustomControl.ConfigurationHeader;
                    break;
            }

            // to avoid headers returning empty div sections
            if (control != RenlerioCustomControl.None)
            {
                ControlUtil.AddControl(this, control, _uiDefn.Settings.HidePageTitle);
            }
        }

        private void addSectionContents()
        {
            // Declared outside the loop but reassigned on each pass from the page type alone.
            string filePrefix = null;

            switch (_uiDefn.PageType)
            {
                // Read-only and access-denied pages show only their message control and skip every
                // section.
                case "READONLY":
                    Controls.Add(ControlUtil.AddControl(this, RenlerioCustomControl.ReadOnlyMessage, false));
                    return;
                case "ACCESSDENIED":
                    Controls.Add(ControlUtil.AddControl(this, RenlerioCustomControl.AccessDeniedMessage, false));
                    return;
            }

            foreach (UIDefnPageSectionBase section in _uiDefn.EnumPageSections())
            {
                // Page types not listed leave filePrefix null, which interpolates as empty text in
                // the path.
                switch (_uiDefn.PageType)
                {
                    case "LINEITEMSEL":
                        filePrefix = "LineItem_";
                        break;
                    case "MODELSELECTOR":
                        filePrefix = "CustomModelSelector_";
                        break;
                    case "SERIES":
                        filePrefix = "Series_";
                        break;
                    case "MODEL":
                        filePrefix = "Model_";
                        break;
                    case "CONFIG":
                        filePrefix = "Category_";
                        break;
                }

                string prefix = section.FilePrefix;
                string template = section.SectionTemplate;

                // Example: section prefix A_, page type CONFIG and template Std give {virtual user
                // data folder}/A_Category_Std.ascx.
                string filePath = $"{WebPath.GetPath(WebPathEntry.UserDataFolder, WebPathType.Virtual)}/{prefix}{filePrefix}{template}.ascx";

                // A named template that is missing on disk is replaced by a
                // FallbackCategoryControl, logged, and the rest of this section's handling is
                // skipped; a null template skips the check.
                if (section.SectionTemplate != null &&
                    !System.IO.File.Exists(System.Web.HttpContext.Current.Request.MapPath(filePath)))
                {
                    Controls.Add(LoadControl(typeof(FallbackCategoryControl),
                                             new object[] {section}));
                    Log.WriteError($"The section template \"{filePath}\" cannot be found or is inaccessible; the missing template will be displayed instead.");
                    continue;
                }

                CodeBehind_PageSectionRootBase control = null;

                // Without a template, only SERIES sections are built in code; other page types
                // leave control null, so nothing is added for them.
                if (section.SectionTemplate == null)
                {
                    // this section can be rendered from code behind
                    if (_uiDefn.PageType == "SERIES")
                    {
                        // series
                        control = new CodeBehind_Series();
                        // Here the control joins the tree before InternalInit and HostPage are
                        // set.
                        Controls.Add(control);
                        control.InternalInit(_uiDefn.CategoriesOnly, section);
                        control.HostPage = this;
                    }
                }
                else
                {
                    try
                    {
                        // The cast requires the template to derive from
                        // CodeBehind_PageSectionRootBase; a cast failure, like a load or init
                        // failure, lands in the catch.
                        control = (CodeBehind_PageSectionRootBase) LoadControl(filePath);
                        control.ControlPath = filePath;
                        control.InternalInit(_uiDefn.CategoriesOnly, section);
                        control.HostPage = this;
                    }
                    catch (System.Exception e)
                    {
                        var brokenTemplate = (FallbackCategoryControl) LoadControl(typeof(FallbackCategoryControl),
                         new object[] { section });

                        // Unlike the missing-file case, this fallback shows a message saying the
                        // template itself has an error.
                        brokenTemplate.DisplayText = "Unable to display section template; error in template";
                        Controls.Add(brokenTemplate);

                        Log.WriteException(e, $"An error occurred loading the page section template '{template}'.");
                    }
                }

                // assign data to section
                if (section is UIDefnOptionPageSectionBase definition)
                {
                    // Only option sections whose control derives from CodeBehind_PageSectionBase
                    // get the option id prefix and then their data node.
                    if (control is CodeBehind_PageSectionBase pageSection)
                    {
                        pageSection.OptionControlPrefix = ((UIDefnOptionPageSectionBase) section).OptionIdPrefix;
                        pageSection.SetDataNode(definition);
                    }
                }

                // A null control, from a non-SERIES code-behind section or a failed load or cast,
                // adds nothing here.
                if (control != null)
                {
                    Controls.Add(control);
                }
            }
        }
    }
}
