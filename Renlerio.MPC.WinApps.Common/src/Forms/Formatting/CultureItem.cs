/*
 * Immutable pairing of a CultureInfo with its caption; with no ToString override, a list shows the
 * caption only through DisplayMember.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;



namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    internal sealed class CultureItem
    {
        internal CultureItem( string displayName, System.Globalization.CultureInfo culture )
        {
            this.DisplayName = displayName;
            this.Culture = culture;
        }

        public string DisplayName { get; } 
        public System.Globalization.CultureInfo Culture { get; }


    }
}
