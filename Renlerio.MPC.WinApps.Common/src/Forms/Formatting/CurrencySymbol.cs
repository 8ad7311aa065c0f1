/*
 * Immutable caption and symbol string, plus an optional CultureInfo that stays null when omitted;
 * a list shows the caption only through DisplayMember.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;



namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    internal sealed class CurrencySymbol
    {
        internal CurrencySymbol( string displayName, string symbol, System.Globalization.CultureInfo culture = null )
        {
            this.DisplayName = displayName;
            this.Symbol = symbol;
            this.Culture = culture;
        }

        public string DisplayName { get; } 
        public string Symbol { get; }
        public System.Globalization.CultureInfo Culture { get; }


    }
}
