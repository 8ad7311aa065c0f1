using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls.ChildConfig;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// The links under a configurable option that manage its child configuration (configure, quick view, import,
    /// BOM view, fix, delete and the "more" menu), styled by the child control settings of the property grid.
    /// </summary>
    public class ChildConfigControls : UserControl
    {
        public UIOptionBase Option { get; set; }

        public ButtonAppearance Appearance { get; set; } = ButtonAppearance.Image;

        /// <summary>
        /// The base64 child control settings XML; empty gives every default action.
        /// </summary>
        public string SettingsEncoded { get; set; }

        public string Separator { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Option != null) writer.Write(BuildLinks(Option, Appearance, SettingsEncoded, CharacterCasing.Normal.ToString(), bool.TrueString, Separator));
        }

        /// <summary>
        /// Renders the option's child configuration links; empty when the links are switched off or the option
        /// has no child configuration to offer.
        /// </summary>
        public static string BuildLinks(UIOptionBase option, ButtonAppearance appearance, string settingsEncoded, string casing, string visible, string separator)
        {
            var state = getState(option);
            if (visible == bool.FalseString || state == ChildConfigurationState.None) return string.Empty;

            var linkSet = ChildControlStyles.Build(settingsEncoded).GetChildConfigLinks(option.ClientId, appearance, state, option.ChildControlDisplayState);
            var characterCasing = casing.ToEnumValue(CharacterCasing.Normal, true);

            var sb = new StringBuilder();
            using (var sw = new StringWriter(sb, CultureInfo.InvariantCulture))
            using (var tw = new HtmlTextWriter(sw))
            {
                renderLinks(tw, linkSet.PageLinks, characterCasing, separator);
                // The menu links wait hidden until the More link opens them.
                if (!linkSet.IsMenuHidden && linkSet.MenuLinks.Count > 0)
                {
                    tw.Write("<div class='expChildConfigMenu' style='display:none;'>");
                    renderLinks(tw, linkSet.MenuLinks, characterCasing, separator);
                    tw.Write("</div>");
                }
            }

            return sb.ToString();
        }

        private static void renderLinks(HtmlTextWriter writer, System.Collections.Generic.IEnumerable<ChildControlLink> links, CharacterCasing casing, string separator)
        {
            var first = true;
            foreach (var link in links)
            {
                // A hidden action is left out; a locked one shows disabled.
                if (link.DisplayState == DisplayStateFormulaResult.Hidden) continue;
                if (link.HasSeparator && !first) writer.Write(separator ?? " | ");
                new ChildActionLink(link, casing).RenderControl(writer);
                first = false;
            }
        }

        /// <summary>
        /// New or Existing (with Error and ReadOnly) for a selected option of a configurable category; None
        /// otherwise.
        /// </summary>
        private static ChildConfigurationState getState(UIOptionBase option)
        {
            var category = (option as CategoryOption)?.Category;
            if (category == null || option.IsNoneOption || !option.Selected || !option.PageSection.IsConfigurable) return ChildConfigurationState.None;

            var sel = category.EnumSelections().OfType<ConfigurableSelection>().FirstOrDefault(s => s.Id == option.Id && s.InstanceId == option.SelectionId);
            if (sel == null) return ChildConfigurationState.None;

            var state = sel.HasChildConfig ? ChildConfigurationState.Existing : ChildConfigurationState.New;
            if (sel.HasChildConfigError) state |= ChildConfigurationState.Error;
            if (sel.Locked || option.UIDefn.UserState?.InitSettings?.Mode == ConfiguratorMode.ReadOnly) state |= ChildConfigurationState.ReadOnly;
            return state;
        }

        /// <summary>
        /// One action link; the client script receives the action's command.
        /// </summary>
        private sealed class ChildActionLink : SimpleLinkBase
        {
            private readonly ChildControlLink _link;

            public ChildActionLink(ChildControlLink link, CharacterCasing casing)
                : base(link.Text, link.Appearance)
            {
                _link = link;
                Casing = casing;
                OptionControlId = link.OptionClientId + ":" + link.CommandType;
                ClassName = "expChildConfig" + link.CommandType;
                ImageFileName = "btnChildConfig" + link.CommandType + ".png";
                if (link.DisplayState != DisplayStateFormulaResult.Enabled) Attributes["disabled"] = "disabled";
            }

            public override string ClientActionJSFunction
            {
                get { return string.Format("return ExpChildConfigAction(this, event, '{0}');", _link.CommandType); }
            }
        }
    }
}
