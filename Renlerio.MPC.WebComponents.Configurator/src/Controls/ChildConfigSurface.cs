/*
 * Hosts a child configurator for one configurable selection. A caller passes the selection in
 * through SetSelection, which also applies the user's compatibility engine graph to it. Pre-render
 * then refuses to continue unless that selection is set and configurable, and registers the
 * surface's client script once per page. The control always asks for the web configurator to
 * launch and supplies no init settings of its own. Series and model constraints are built lazily
 * from SeriesModelList, and Mode records whether it was assigned explicitly.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.Common.Configurator;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
    [
    ParseChildren(false),
    ControlBuilder(typeof(ConfigSurfaceBuilder)),
    ToolboxData("<{0}:ChildConfigSurface runat=server></{0}:ChildConfigSurface>")
    ]
    public sealed class ChildConfigSurface : SurfaceBase
    {
        private SeriesModelConstraints _constraints;

        private bool _isModeSet;
        private ConfiguratorMode _mode;
        private Selection _selection;

        public override bool ShouldLaunchWebConfigurator()
        {
            return true;

        }

        protected override void InitPropertyDefaults()
        {
            base.InitPropertyDefaults();
        }

        protected override WebConfiguratorInitSettings GetInitSettings()
        {
            return null;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            CssClass = "xCfg xChildCfg";
        }

        protected override void OnPreRender(EventArgs e)
        {
            // SetSelection must run before pre-render: a missing or non-configurable selection
            // stops the page with an exception.
            if (_selection == null || !_selection.Category.IsConfigurable)
            {
                throw new Exception("Unexpected selection for child configuration.  Selection is unassigned or non-configurable.");
            }
            // The key uses the SurfaceBase type and RegisteredScriptName, so the script is emitted
            // only once per page for that name.
            if (!Page.ClientScript.IsStartupScriptRegistered(typeof(SurfaceBase), RegisteredScriptName))
            {
                Page.ClientScript.RegisterStartupScript(typeof(SurfaceBase), RegisteredScriptName, GetControlScripts());
            }
        }

        protected override string WriteSpecialAttributes()
        {
            var catBarHidden = IsCategoryBarHidden();
            return catBarHidden ? " nocatbar" : string.Empty;
        }

        public void SetSelection(ConfigurableSelection sel)
        {
            // The selection is stored even when null or non-configurable, so OnPreRender can still
            // reject it. Only configurable selections reach the compatibility engine.
            _selection = sel;
            if (sel == null || !sel.Category.IsConfigurable) return;

            UserState state = UserState.Get();
            var graph = state.CompatEngineGraph;
            graph.ApplyCompatEngine(sel);
        }

        #region Public Props

        /// <summary>
        /// Comma-delimited list of "serie:model" values.
        /// </summary>
        public string SeriesModelList { get; set; }
        /// <summary>
        /// Restrictions, if any, on series and model choices.
        /// </summary>
        public SeriesModelConstraints Constraints
        {
            get
            {
                // Built on first read and then cached, so later changes to SeriesModelList do not
                // rebuild it.
                if (_constraints == null) _constraints = new SeriesModelConstraints(SeriesModelConstraintType.Mixed, SeriesModelList);
                return _constraints;
            }
        }

        public ConfiguratorMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                // The flag lets setMode tell an explicit assignment apart from the enum's default
                // value.
                _isModeSet = true;
                _mode = value;
            }
        }

        #endregion

        #region Private/Protected Methods

        private void setMode()
        {
            string mode;
            // The request's mode value is consulted only when no mode was assigned, and it is
            // parsed ignoring case.
            if (!_isModeSet && RequestProperties.TryGetValue("mode", out mode) && !string.IsNullOrEmpty(mode))
            {
                try
                {
                    Mode = (ConfiguratorMode)Enum.Parse(typeof(ConfiguratorMode), mode, true);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex, string.Format(@"Ignoring unrecognized configurator mode ""{0}"". Default mode will be used.", mode));
                }
            }
            // An absent or unparsable value leaves the flag unset, so the mode falls back to New.
            if (!_isModeSet) Mode = ConfiguratorMode.New;
        }


        #endregion
    }
}
