/*
 * Immutable caption and case string, stored as given; the constructor's textCase argument is
 * exposed as Case.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;



namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    internal sealed class TextCase
    {
        internal TextCase( string displayName, string textCase )
        {
            this.DisplayName = displayName;
            this.Case = textCase;
        }

        public string DisplayName { get; } 
        public string Case { get; }


    }
}
