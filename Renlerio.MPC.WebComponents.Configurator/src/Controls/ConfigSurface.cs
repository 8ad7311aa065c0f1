/*
 * Reads series, model, variant, line item and mode values from the request into a configurator
 * surface, and turns them into the init settings passed to the web configurator.
 * InitPropertyDefaults fills the id properties and the requested mode first. GetInitSettings then
 * combines those with the XML context, the configuration and the lazily built constraints.
 * resolveMode merges the requested mode with the Mode property, so setMode has to run before the
 * settings are built. ConfigSurfaceBuilder maps nested markup tags to the bar and body control
 * types the surface contains.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Common.Configurator;
using Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
    /// <summary>
    /// ParseChildren(false) makes nested markup become child controls rather than properties, and
    /// the ControlBuilder attribute sends those tags through ConfigSurfaceBuilder.
    /// </summary>
    [
    ToolboxData("<{0}:ConfigSurface runat=server></{0}:ConfigSurface>"),
    ParseChildren(false),
    ControlBuilder(typeof(ConfigSurfaceBuilder))
    ]
    public sealed class ConfigSurface : SurfaceBase
    {
        /// <summary>
        /// Built on first read of Constraints and reused after that.
        /// </summary>
        private SeriesModelConstraints _constraints;
        /// <summary>
        /// Mode taken from the request's "mode" value; it stays Unspecified when that value is
        /// absent or cannot be parsed.
        /// </summary>
        private MPC.Common.ConfiguratorMode _reqMode = MPC.Common.ConfiguratorMode.Unspecified;

        public override bool ShouldLaunchWebConfigurator()
        {
            return true;
        }

        protected override void InitPropertyDefaults()
        {
            base.InitPropertyDefaults();

            string strPropVal;

            if (RequestProperties.TryGetValue(RequestProperty.SeriesId, out strPropVal))
                SeriesId = strPropVal;

            // A model id is kept only when a series id exists, and a variant id only when both
            // exist; otherwise each becomes null, so an orphaned model or variant is dropped.
            ModelId = (!string.IsNullOrEmpty(SeriesId) && RequestProperties.TryGetValue(RequestProperty.ModelId, out strPropVal)) ? strPropVal : null;
            ModelVariantId = (!string.IsNullOrEmpty(SeriesId) && !string.IsNullOrEmpty(ModelId) && RequestProperties.TryGetValue(RequestProperty.ModelVariantId, out strPropVal)) ? strPropVal : null;

            if (RequestProperties.TryGetValue(RequestProperty.SeriesModelList, out strPropVal))
                SeriesModelList = strPropVal;

            int lineItemId;
            // When the request has no line item id, LineItemId becomes -1; a present but
            // non-numeric value leaves the property as it was.
            if (RequestProperties.TryGetValue(RequestProperty.LineItemId, out strPropVal))
            {
                if (int.TryParse(strPropVal, out lineItemId))
                    LineItemId = lineItemId;
            }
            else
                LineItemId = -1;

            // Runs after the id properties so that _reqMode is set before GetInitSettings calls
            // resolveMode.
            setMode();
        }

        protected override MPC.Common.StateManagement.WebConfiguratorInitSettings GetInitSettings()
        {
            // Reading Constraints here builds them if needed, using the SeriesId, ModelId and
            // ModelVariantId values set at that point.
            return new WebConfiguratorInitSettings
            {
                RequestProperties = RequestProperties,
                Mode = resolveMode(),
                ContextProperties = XmlContext,
                Configuration = XmlConfiguration,
                LineItemId = LineItemId,
                SeriesId = SeriesId,
                ModelId = ModelId,
                ModelVariantId = ModelVariantId,
                Constraints = Constraints,
                UILanguageCulture = UILanguageCulture,
                FormattingCulture = FormattingCulture
            };
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Set after base initialization, so it replaces any CssClass given in markup.
            CssClass = "xCfg xMainCfg";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The check keys on typeof(SurfaceBase) and RegisteredScriptName, so several surfaces
            // sharing that name emit the startup script only once per page.
            if (!Page.ClientScript.IsStartupScriptRegistered(typeof(SurfaceBase), RegisteredScriptName))
                Page.ClientScript.RegisterStartupScript(typeof(SurfaceBase), RegisteredScriptName, GetControlScripts());
        }

        protected override string WriteSpecialAttributes()
        {
            // The leading space keeps the flag apart from whatever is written before it.
            return IsCategoryBarHidden() ? " nocatbar" : string.Empty;
        }

        public string SeriesId { get; set; }

        public string ModelId { get; set; }

        public string ModelVariantId { get; set; }

        public string SeriesModelList { get; set; }

        public int LineItemId { get; set; }

        public string Theme
        {
            get { return ExpSettings.Site.UserInterface.Theme; }
            set { ExpSettings.Site.UserInterface.Theme = value; }
        }

        public string XmlContext { get; set; }

        public string XmlConfiguration { get; set; }

        public SeriesModelConstraints Constraints
        {
            get
            {
                // Built once, so changes to the ids or SeriesModelList after the first read are
                // not reflected; the last argument is true only when a variant id is present.
                if (_constraints is null)
                {
                    _constraints = new SeriesModelConstraints(SeriesModelConstraintType.Allow, SeriesModelList);

                    // go ahead and add the series
                    if (!string.IsNullOrEmpty(SeriesId))
                        _constraints.Allow(SeriesId, ModelId, ModelVariantId, !string.IsNullOrEmpty(ModelVariantId));
                }

                return _constraints;
            }
        }

        public MPC.Common.ConfiguratorMode Mode { get; set; } = MPC.Common.ConfiguratorMode.Unspecified;

        private void setMode()
        {
            if (RequestProperties.TryGetValue("mode", out string modeStr) && !string.IsNullOrEmpty(modeStr))
            {
                try
                {
                    // The parse ignores case, so "edit" and "Edit" give the same value; a failure
                    // is logged and leaves _reqMode Unspecified.
                    _reqMode = (MPC.Common.ConfiguratorMode)Enum.Parse(typeof(MPC.Common.ConfiguratorMode), modeStr, true);
                }
                catch (Exception ex)
                {
                    Renlerio.Common.Utility.Log.WriteException(ex, $"Ignoring unrecognized configurator mode \"{modeStr}\". Default mode will be used.");
                }
            }
        }

        /// <summary>
        /// Resolves the final configurator mode to be used for this http request by prioritizing the Entry mode setting, with the configurator mode property as a fallback.
        /// </summary>
        private MPC.Common.ConfiguratorMode resolveMode()
        {
            // Example: if Mode is Configure and the request asks for Edit, Edit wins, and if Mode
            // is Entry with any requested mode, the result is Entry.
            if (_reqMode == MPC.Common.ConfiguratorMode.Unspecified) return Mode;

            // Entry has the highest priority, configurator has least
            if (MPC.Common.ConfiguratorMode.Entry == Mode || MPC.Common.ConfiguratorMode.Entry == _reqMode) return MPC.Common.ConfiguratorMode.Entry;
            if (MPC.Common.ConfiguratorMode.Edit == Mode || MPC.Common.ConfiguratorMode.Edit == _reqMode) return MPC.Common.ConfiguratorMode.Edit;
            if (MPC.Common.ConfiguratorMode.Configure == Mode || MPC.Common.ConfiguratorMode.Configure == _reqMode) return MPC.Common.ConfiguratorMode.Configure;

            // Reached only when neither value is Entry, Edit or Configure.
            return _reqMode;
        }
    }

    /// <summary>
    /// control builder to parse the child controls of the configsurface
    /// </summary>
    internal sealed class ConfigSurfaceBuilder : ControlBuilder
    {
        public override Type GetChildControlType(string tagName, IDictionary attribs)
        {
            // Upper-casing makes tag matching case-insensitive, and alias pairs such as BROWSEBAR
            // and CATEGORYBAR map to the same control type.
            switch (tagName.ToUpper())
            {
                case "CONTROLBODY":
                case "CONFIGBODY":
                    return typeof(ConfigBody);

                case "STATUSBAR":
                    return typeof(StatusBar);

                case "BROWSEBAR":
                case "CATEGORYBAR":
                    return typeof(CategoryBar);

                case "TOOLBAR":
                    return typeof(ToolBar);

                case "QUICKACTIONBAR":
                    return typeof(QuickActionBar);

                // Tags not listed here get no type from this builder.
                default:
                    { return null; }
            }
        }
    }
}
