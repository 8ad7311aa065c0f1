/*
 * Sets up one line-item row. SetOptionData hides or relabels the edit, delete, duplicate,
 * quick-view and BOM-view links. It decides from add-only mode, the user's rights, lock state and
 * publish settings, and later rules can override earlier ones. The locked state comes from the
 * line item's own entry in the page section's configuration XML. At render time the line-item
 * property grid gets HTML built from LineItemId and ConfigurationXml.
 */
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Web;
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public class CodeBehind_LineItemOption : CodeBehind_OptionRootBase
    {
        protected SeriesDesc sd;
        protected ModelDesc md;

        protected EditLineItemLink eli;
        protected DelLineItemLink dli;
        protected DupLineItemLink dpli;
        protected LineItemSelector lis;
        protected QuickViewLineItemLink qvli;
        protected BomViewLineItemLink bvli;
        protected LineItemPropertyGrid lipg;

        protected internal override void SetOptionData(UIOptionBase option, Renlerio.Common.Security.UserAccess userAccess, ControlIdPrefix optionControlPrefix, bool isMultiSelect, string groupName, LocalizableTokenStringData locData, OptionSettings optionSettings = null)
        {
            // The base always receives null option settings, whatever optionSettings was passed.
            base.SetOptionData(option, userAccess, optionControlPrefix, isMultiSelect, groupName, locData, null);

            var opt = (LineItemOption)this.Option;
            var isLineItemLocked = this.isLineItemLocked();
            // A host line item has its host configuration locked by another user; a plugin is
            // either that or has its own configuration locked by another user (&& binds before
            // ||).
            var isHostLineItem = opt.HostConfigState.IsLocked && !opt.HostConfigState.IsCurrentUser;
            var isPlugin = isHostLineItem || opt.ConfigState.IsLocked && !opt.ConfigState.IsCurrentUser;

            var st = Common.StateManagement.UserState.Get(true);
            // Add-only mode hides the five action links and returns before any other rule runs;
            // the selector and property grid stay as they are.
            if (st.CompatEngineGraph.IsAddOnlyMode)
            {
                if (eli != null) { eli.Visible = false; }
                if (dli != null) { dli.Visible = false; }
                if (dpli != null) { dpli.Visible = false; }
                if (qvli != null) { qvli.Visible = false; }
                if (bvli != null) { bvli.Visible = false; }

                return;
            }

            // Without edit rights, delete and duplicate are hidden and edit becomes a view link,
            // or is hidden when viewing is not allowed either; editors who cannot save lose only
            // delete and duplicate; full-rights users lose delete only for plugins.
            if (!userAccess.CanEdit())
            {
                if (dli != null) { dli.Visible = false; }
                if (dpli != null) { dpli.Visible = false; }
                if (eli != null)
                {
                    if (!userAccess.CanView()) { eli.Visible = false; }
                    else { eli.Text = option.UIDefn.Strings["CTL_VIEWLINEITEM"]; }
                }
            }
            else if (!userAccess.CanSave())
            {
                if (dli != null) { dli.Visible = false; }
                if (dpli != null) { dpli.Visible = false; }
                //still need to support edit for non-save users
            }
            else if (isPlugin && dli != null) { dli.Visible = false; }
            // Runs whatever the rights branch did: a locked or plugin line item turns edit into
            // view, and a host line item also hides duplicate.
            if (isLineItemLocked || isPlugin)
            {
                if (isHostLineItem && dpli != null) { dpli.Visible = false; }
                if (eli != null) { eli.Text = option.UIDefn.Strings["CTL_VIEWLINEITEM"]; }
            }

            // Applied last, so it can override the earlier choices: duplicate is hidden, and edit
            // is hidden when PublishSetId is -1 or the option's user cannot view, else shown as
            // view.
            if (!this.EnabledPublishRequired)
            {
                if (this.dpli != null) { this.dpli.Visible = false; }
                if (this.eli != null)
                {
                    if (-1 == this.PublishSetId || !opt.UserAccess.CanView()) { this.eli.Visible = false; }
                    else { this.eli.Text = option.UIDefn.Strings["CTL_VIEWLINEITEM"]; }
                }
            }
        }

        /// <summary>
        /// The option Id must parse as an int, or int.Parse throws. The islocked attribute of that
        /// line item's first child node is read, with a missing attribute treated as Unlocked; any
        /// other state counts as locked.
        /// </summary>
        private bool isLineItemLocked()
        {
            var lineItem = (LineItemPageSection)this.Option.PageSection;
            int lineItemId = int.Parse(this.Option.Id);
            var xml = Common.Documents.Configuration.ExtractLineItemXml(lineItem.FullConfigurationXml, lineItemId, false);
            var nav = Core.Utility.Xml.XmlCommon.GetNavigator(xml);
            nav.MoveToFirstChild();
            var state = (ConfigLockState)Core.Utility.Xml.XmlCommon.GetAttributeValue(nav, "islocked", (int)ConfigLockState.Unlocked);
            return state != ConfigLockState.Unlocked;
        }

        protected internal string SeriesDescription => ((LineItemOption)this.Option).Series;

        protected internal string ModelDescription => ((LineItemOption)this.Option).Model;

        public int LineItemId { get; set; }

        internal string ConfigurationXml { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (this.lipg != null && this.lipg.Visible)
            {
                // The property grid text is built at render time, so LineItemId and
                // ConfigurationXml must be set before rendering.
                lipg.Text = PropertyGridBuilder.GetGridHtmlForLineItem(lipg, this.LineItemId, this.ConfigurationXml);
            }

            base.Render(writer);
        }
    }
}
