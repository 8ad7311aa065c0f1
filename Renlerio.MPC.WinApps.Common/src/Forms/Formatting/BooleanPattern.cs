/*
 * Immutable true/false display pair with a list caption; the two-argument constructor joins both
 * texts into the caption, so ("On", "Off") is listed as "On / Off".
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;



namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    internal sealed class BooleanPattern
    {
        internal BooleanPattern( string trueDisplay, string falseDisplay )
            : this( trueDisplay + " / " + falseDisplay, trueDisplay, falseDisplay )
        {
        }

        internal BooleanPattern( string displayName, string trueDisplay, string falseDisplay )
        {
            this.DisplayName = displayName;
            this.TrueDisplay = trueDisplay;
            this.FalseDisplay = falseDisplay;
        }

        public string DisplayName { get; }
        public string TrueDisplay { get; }
        public string FalseDisplay { get; }
    }
}
