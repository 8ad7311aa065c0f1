/*
 * Immutable caption and separator string, both stored as given; a list shows the caption only
 * through DisplayMember.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;



namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    internal sealed class TelephoneSeparator
    {
        internal TelephoneSeparator( string displayName, string separator )
        {
            this.DisplayName = displayName;
            this.Separator = separator;
        }

        public string DisplayName { get; } 
        public string Separator { get; }


    }
}
