/*
 * Base for configurator surfaces. The constructor reads the request query string and picks the UI
 * culture. The page parser then hands the parsed children to AddParsedSubObject, which keeps typed
 * references to the bars and the body. OnPreRender either transfers to the maintenance page or
 * resets the user state and stores the subclass's GetInitSettings result in the session. Render
 * writes the kept parts inside fixed wrapper divs.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Integration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Web;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
    /// <summary>
    /// The SurfaceBase class is the base of all surface components
    /// </summary>
    public abstract class SurfaceBase : WebControl, INamingContainer, IParserAccessor
	{
		protected const string RegisteredScriptName = "expSurfaceScripts";

		internal WebConfiguratorRequestProperties RequestProperties { get; private set; }

		/// <summary>
		/// Set by the UILanguageCulture setter, even when it is given null, so that setUiLang never
		/// overwrites a culture that was assigned explicitly.
		/// </summary>
		private bool _isUiLangSet;
        private CultureInfo _uiLangCulture;

		/// <summary>
		/// SurfaceBase initializes a new instance of the surface base class with WebConfiguratorRequestProperties
		/// for the current HttpContext
		/// </summary>
		protected SurfaceBase()
		{
			// HttpContext.Current must hold a request when a surface is built.
			// InitPropertyDefaults is virtual and runs here, before any subclass constructor body
			// has run.
			RequestProperties = new WebConfiguratorRequestProperties(HttpContext.Current.Request.QueryString);

			// initialize requestproperties
			InitPropertyDefaults();
		}

		protected abstract WebConfiguratorInitSettings GetInitSettings();

		/// <summary>
		/// Handles settings the UI language culture
		/// </summary>
		protected virtual void InitPropertyDefaults()
		{
			setUiLang();
		}

#region IParserAccessor Implementation

		void IParserAccessor.AddParsedSubObject(object obj)
		{
			var controlBase = obj as SurfaceControlBase;
			// Literal text and any other object that is not a SurfaceControlBase is dropped and
			// never added to Controls.
			if (controlBase == null) return;

			// The body test comes first, so any SurfaceBodyControlBase subclass, such as
			// CustomBody, becomes Body. A later child of the same kind replaces the earlier
			// reference.
			if (controlBase is SurfaceBodyControlBase)
				Body = controlBase as SurfaceBodyControlBase;
			else if (controlBase is StatusBar)
				StatusBar = controlBase as StatusBar;
			else if (controlBase is CategoryBar)
				CategoryBar = controlBase as CategoryBar;
			else if (controlBase is ToolBar)
                ToolBar = controlBase as ToolBar;
            else if (controlBase is QuickActionBar)
                QuickActionBar = controlBase as QuickActionBar;

            // Every SurfaceControlBase is added here, but Render draws only the five referenced
            // parts.
            Controls.Add(controlBase);
		}
#endregion IParserAccessor Implementation

#region Properties
		public ToolBar ToolBar { get; set; }

		public QuickActionBar QuickActionBar { get; set; }

        protected SurfaceBodyControlBase Body { get; set; }

        protected StatusBar StatusBar { get; set; }

        protected CategoryBar CategoryBar { get; set; }

        public bool SuppressResetPrompt { get; set; }

        public string CustomResetPromptMessage { get; set; }

        public CultureInfo UILanguageCulture
        {
            get { return _uiLangCulture; }
            set
            {
                _isUiLangSet = true;
                _uiLangCulture = value;
            }
        }

        public CultureInfo FormattingCulture { get; set; }

        public virtual bool ShouldLaunchWebConfigurator()
        {
            return false;
        }
#endregion Properties
#region Protected Methods

        protected override void OnPreRender(EventArgs e)
		{
			// Under maintenance the request moves to the maintenance URL, and the return skips the
			// session reset and the init settings.
			if (ExpSettings.IsSiteUnderMaintenance)
			{
                HttpContext.Current.Server.Transfer(WebPath.MaintenanceUrl);
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
			}

			// The user state is reset before a session is fetched, so the init settings are stored
			// on fresh state.
			UserState.Reset();
			var session = UserState.Get(true);

            session.InitSettings = GetInitSettings();
        }

        protected string GetControlScripts()
        {
            var helper = new ConfigSurfaceHelper();
            var scripts = new System.Text.StringBuilder();
            // The output order is: one script tag per auto-load file, then an inline block calling
            // JSUI.Util.addCss for each auto-load CSS file, then async tags for the init scripts,
            // then this surface's inline auto-load script.
            scripts.Append(string.Join(string.Empty, helper.GetAutoLoadScriptFiles().Select(x => "<script type=\"text/javascript\" src=\"" + x + "\"></script>").ToArray()));
            scripts.Append("<script type=\"text/javascript\">");
            scripts.Append(string.Join(string.Empty, helper.GetAutoLoadCssFiles(false).Select(x => "JSUI.Util.addCss(\"" + x + "\");").ToArray()));
            scripts.Append("</script>");
            foreach (var script in helper.GetInitScriptFiles())
                scripts.Append("<script type=\"text/javascript\" src=\"" + script + "\" async></script>");
            scripts.Append("<script type=\"text/javascript\">");
            scripts.Append(helper.GetAutoLoadInlineScript(this));
            scripts.Append("</script>");
            return scripts.ToString();
        }

        protected virtual string WriteSpecialAttributes()
        {
            return string.Empty;
        }

        protected override void Render(HtmlTextWriter output)
        {
            // The two outer wrappers use fixed ids. The inner div takes CssClass and ClientID.
            output.Write("<div class='xCfgRoot' id='xCfgRoot'>");
            output.Write("<div class='xCfgInner' id='xCfgInner'>");
            output.Write("<div class=\"");
            output.Write(CssClass);
            output.Write("\" id=\"");
            output.Write(ClientID);
            output.Write("\"");
            // The returned text is written straight into the tag, so a non-empty value needs a
            // leading space, as in GetCssString.
            output.Write(WriteSpecialAttributes());
            output.Write(">");

			// The parts render in this fixed order whatever their order in the markup, and any
			// part that is null is skipped.
			ToolBar?.RenderControl(output);
			QuickActionBar?.RenderControl(output);
			CategoryBar?.RenderControl(output);
			Body?.RenderControl(output);
			StatusBar?.RenderControl(output);

			output.Write("</div>");
            output.Write("</div>");
            output.Write("</div>");
        }

        /// <summary>
        /// Returns true when the site setting hides the category bar. Otherwise the first
        /// CategoryBar among the parent's controls decides: hidden if it is not visible. With no
        /// CategoryBar the result is false.
        /// </summary>
        protected bool IsCategoryBarHidden()
        {
            if (CategoryBarDisplayMode.Hidden == ExpSettings.Site.UserInterface.CategoryBar.DisplayMode)
                return true;
            foreach (Control c in Parent.Controls)
            {
                if (!(c is CategoryBar)) continue;
                if (c.Visible) break;
                return true;
            }
            return false;
        }
#endregion Protected Methods
#region Private Methods

        private void setUiLang()
		{
			if (!_isUiLangSet)
			{
                // A numeric value is read as an LCID, for example "1033". Any other value has its
                // underscores replaced by hyphens, so "en_US" becomes "en-US". An invalid value is
                // logged and leaves the flag unset.
                if (RequestProperties.TryGetValue("uiLang", out var uilang) && 
                    uilang != null)
				{
					try
					{
                        CultureInfo ci = int.TryParse(uilang, out var lcid) 
                            ? new CultureInfo(lcid) 
                            : new CultureInfo(uilang.Replace('_','-'));

                        UILanguageCulture = ci;
					}
					catch (Exception ex)
					{
						Log.WriteException(ex, "Invalid language culture specification: " + uilang);
					}
				}
			}
            // The culture of the request from ClientBrowser is used when neither an explicit
            // assignment nor a valid uiLang value set one.
            if (!_isUiLangSet) UILanguageCulture = ClientBrowser.GetRequestCulture();
        }
#endregion Private Methods
    }
}
