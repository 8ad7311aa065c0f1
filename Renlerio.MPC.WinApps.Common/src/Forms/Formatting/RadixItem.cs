/*
 * Immutable caption with an integer radix; neither value is checked, so any int is stored as
 * given.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;



namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    internal sealed class RadixItem
    {
        internal RadixItem( string displayName, int radix )
        {
            this.DisplayName = displayName;
            this.Radix = radix;
        }

        public string DisplayName { get; } 
        public int Radix { get; }


    }
}
