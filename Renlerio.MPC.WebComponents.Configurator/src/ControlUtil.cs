using System.Web.UI;
using Renlerio.Common.Configuration;
using Renlerio.MPC.Common.Integration;
using Renlerio.Common.Utility;
using System;
using System.IO;
using Renlerio.MPC.WebComponents.Configurator.UI;

namespace Renlerio.MPC.WebComponents.Configurator
{
    /// <summary>
    /// Provides utility functions to search, load and subsequently manage the Renlerio CPQ control hierarchy.
    /// </summary>
    internal static class ControlUtil
    {
        #region Methods
        /// <summary>
        /// Loads the Renlerio CPQ control specified by id and adds it to the host.
        /// </summary>
        /// <param name="host">Page or control to use to host the specified Renlerio CPQ control.</param>
        /// <param name="controlId">Renlerio CPQ control id (i.e. RenlerioCustomControl.SeriesHeader).</param>
        /// <param name="hideTitle">May be set to true to hide the title associated with the control; for example, "MODEL" or "CONFIGURATION".</param>
        internal static Control AddControl(TemplateControl host, RenlerioCustomControl controlId, bool hideTitle)
        {
            string controlPath;
            // This stays null for the message controls, which then never get a page title.
            string titleString = null;

            switch (controlId)
            {
                case RenlerioCustomControl.SeriesHeader:
                    controlPath = getControlPath(WebConfiguratorSettings.SeriesHeaderUrl, "SeriesHeader.ascx");
                    titleString = "SERIES_TITLE";
                    break;
                case RenlerioCustomControl.ModelHeader:
                    controlPath = getControlPath(WebConfiguratorSettings.ModelHeaderUrl, "ModelHeader.ascx");
                    titleString = "MODEL_TITLE";
                    break;
                case RenlerioCustomControl.ConfigurationHeader:
                    controlPath = getControlPath(WebConfiguratorSettings.ConfigHeaderUrl, "ConfigHeader.ascx");
                    titleString = "CONFIG_TITLE";
                    break;
                case RenlerioCustomControl.SelectLineItemHeader:
                    controlPath = getControlPath(WebConfiguratorSettings.SelectLineItemHeaderUrl, "SelectLineItemHeader.ascx");
                    titleString = "LINEITEM_TITLE";
                    break;
                case RenlerioCustomControl.CustomModelSelectorHeader:
                    controlPath = getControlPath(WebConfiguratorSettings.CustomModelSelectorHeaderUrl, "CustomModelSelectorHeader.ascx");
                    titleString = "CMS_TITLE";
                    break;
                case RenlerioCustomControl.ReadOnlyMessage:
                    controlPath = getControlPath(null, "ReadOnly.ascx");
                    break;
                case RenlerioCustomControl.AccessDeniedMessage:
                    controlPath = getControlPath(null, "AccessDenied.ascx");
                    break;                
                default:
                    // Unknown ids yield null without logging, the same result callers get when
                    // loading fails.
                    return null;
            }

            // Load and add the identified control to the host.
            try
            {
                Control baseControl = host.LoadControl(controlPath);
                host.Controls.Add(baseControl);

                // The title is only applied to header controls that derive from PageHeaderBase; a
                // custom header of another type is added without a title.
                if (titleString != null && baseControl is PageHeaderBase headerControl)
                {        
                    // Set the title text
                    headerControl.SetPageTitle(hideTitle ? null : titleString);
                }

                PartialCachingControl pcc = baseControl as PartialCachingControl;
                // With output caching, LoadControl returns a PartialCachingControl wrapper;
                // callers get the real control when one exists, or the wrapper when the output
                // came from cache.
                return ((pcc != null) && (pcc.CachedControl != null)) ? pcc.CachedControl : baseControl;
            }
            catch (Exception e)
            {
                // A "None" setting makes controlPath null, so LoadControl throws, and that path
                // ends here as a logged null.
                Log.WriteException(e, "Unable to load the designated control: " + controlPath);
                return null;
            }
        }

        private static string getControlPath(string fileName, string defaultFileName)
        {
            // A null, blank or "Default" setting uses the built-in control from the configurator
            // path. Any other value except "None" is treated as a file name under the custom
            // controls path.
            if (fileName == null || "Default" == fileName || fileName.Trim().Length == 0)
            {
                return WebPath.GetPath(
                    WebPathEntry.WebConfiguratorPath, 
                    defaultFileName, 
                    WebPathType.ConfiguratorControl);
            }
            else if ("None" != fileName)
            {
                return WebPath.GetPath(
                    WebPathEntry.CustomWebControlsPath, 
                    fileName, 
                    WebPathType.ConfiguratorControl);
            }

            // A setting of "None" turns the control off.
            return null;
        }

        /// <summary>
        /// Returns the first parent of the requested type or null.
        /// </summary>
        internal static T GetParent<T>(this Control control) where T : Control
        {
            T ancestor = null;

            // The search starts at the parent, so the control itself never matches even when it is
            // of type T.
            for (Control parent = control.Parent; parent != null; parent = parent.Parent)
            {
                if ((ancestor = parent as T) != null)
                {
                    break;
                }
            }

            // The result is null when no ancestor of type T exists, because the failed cast leaves
            // it null on each pass.
            return ancestor;
        }

        /// <summary>
        /// Renders the specified control and all its state (i.e. ViewState) to a string.
        /// </summary>
        public static string RenderToString(this Control control)
        {
            StringWriter sw = new StringWriter();

            // Avoid leaking HtmlTextWriter while underlying StringWriter implements IDisposable.
            using (HtmlTextWriter tw = new HtmlTextWriter(sw))
            {
                control.RenderControl(tw);
            }

            // StringWriter holds no unmanaged resources, so reading it after the writer is
            // disposed still returns the rendered text.
            return sw.ToString();
        }

        #endregion Methods
    }
}
