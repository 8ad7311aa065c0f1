/*
 * Carries page-level UI settings such as title visibility, status bar, category bar, toolbar and
 * autofocus. ConfigureSettings adds the save-on-error flag and the total price.
 */
namespace Renlerio.MPC.Common.UI
{
    public class UIDefnSettings
    {
        public bool HidePageTitle { get; internal set; }
        public string StatusBar { get; internal set; }
        public UICategoryBar CategoryBar { get; internal set; }
        public UIToolBar ToolBar { get; internal set; }
        public string AutoFocusCategory { get; internal set; }
        public bool LaunchPickerOnFocus { get; internal set; }
    }

    public sealed class ConfigureSettings : UIDefnSettings
    {
        public bool CanSaveOnError { get; internal set; }
        public decimal TotalPrice { get; internal set; }
        /// <summary>
        /// Formats with thousands grouping and two decimals using the current culture, e.g. 1234.5
        /// gives "1,234.50" under a culture with comma grouping and a dot decimal point.
        /// </summary>
        public string TotalPriceDisplay => TotalPrice.ToString("#,##0.00");
    }
}
