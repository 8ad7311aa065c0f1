/*
 * Builds one child-configuration action link from an option's client id, text, command, separator
 * flag and appearance, and works out its display state once, in the constructor, from the option's
 * combined child control states. Each command maps to its own pair of hidden and disabled flags,
 * and the pair decides between Enabled, Hidden, Disabled and Locked. More and Custom have no flags
 * and always start Enabled. DisplayState stays settable afterwards, so the computed value is only
 * a starting point that callers may replace.
 */
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls.ChildConfig
{
    /// <summary>
    /// One action link of a configurable option's child configuration (configure, quick view, import,
    /// BOM view, fix, delete, more or a custom action), with the display state the option's child
    /// control states give that action.
    /// </summary>
    public class ChildControlLink
    {
        public enum ChildCommand
        {
            Configure,
            QuickView,
            Import,
            BomView,
            Fix,
            Delete,
            More,
            Custom
        }

        public ChildControlLink(string optionClientId, string text, ChildCommand commandType, bool hasSeparator,
            ChildControlDisplayStates displayStates, ButtonAppearance appearance)
        {
            OptionClientId = optionClientId;
            Text = text;
            CommandType = commandType;
            HasSeparator = hasSeparator;
            Appearance = appearance;
            // Computed last and only here; the states are not stored, so the link does not follow
            // later changes to them.
            DisplayState = displayStateOf(commandType, displayStates);
        }

        public string OptionClientId { get; }
        public string Text { get; }
        public ChildCommand CommandType { get; }
        public bool HasSeparator { get; }
        public ButtonAppearance Appearance { get; }
        /// <summary>
        /// The public setter lets the computed state be replaced after construction.
        /// </summary>
        public DisplayStateFormulaResult DisplayState { get; set; }

        /// <summary>Each command has a hidden and a disabled flag; both together mean locked.</summary>
        private static DisplayStateFormulaResult displayStateOf(ChildCommand command, ChildControlDisplayStates states)
        {
            ChildControlDisplayStates hidden, disabled;
            // Picks the pair of flags that belong to this command.
            switch (command)
            {
                case ChildCommand.Configure: hidden = ChildControlDisplayStates.ConfigHidden; disabled = ChildControlDisplayStates.ConfigDisabled; break;
                case ChildCommand.Delete: hidden = ChildControlDisplayStates.DeleteHidden; disabled = ChildControlDisplayStates.DeleteDisabled; break;
                case ChildCommand.QuickView: hidden = ChildControlDisplayStates.QuickViewHidden; disabled = ChildControlDisplayStates.QuickViewDisabled; break;
                case ChildCommand.BomView: hidden = ChildControlDisplayStates.BomViewHidden; disabled = ChildControlDisplayStates.BomViewDisabled; break;
                case ChildCommand.Fix: hidden = ChildControlDisplayStates.FixHidden; disabled = ChildControlDisplayStates.FixDisabled; break;
                case ChildCommand.Import: hidden = ChildControlDisplayStates.ImportHidden; disabled = ChildControlDisplayStates.ImportDisabled; break;
                // More and Custom have no flags of their own, so they are always Enabled whatever
                // the states hold.
                default: return DisplayStateFormulaResult.Enabled;
            }

            bool isHidden = states.HasState(hidden), isDisabled = states.HasState(disabled);
            // Locked is tested first because it needs both flags; e.g. for Configure, ConfigHidden
            // alone gives Hidden, ConfigHidden with ConfigDisabled gives Locked, and neither flag
            // gives Enabled.
            return isHidden && isDisabled ? DisplayStateFormulaResult.Locked
                : isHidden ? DisplayStateFormulaResult.Hidden
                : isDisabled ? DisplayStateFormulaResult.Disabled
                : DisplayStateFormulaResult.Enabled;
        }
    }
}
