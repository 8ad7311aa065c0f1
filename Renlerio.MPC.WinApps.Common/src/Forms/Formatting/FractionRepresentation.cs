/*
 * Immutable caption holding a FractionFormatMode and an integer argument stored beside it;
 * ToString returns the caption so a list shows it directly.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;



namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    internal sealed class FractionRepresentation
    {
        internal FractionRepresentation( string displayName, Renlerio.Common.Utility.FractionFormatMode mode, int arg )
        {
            this.DisplayName = displayName;
            this.Mode = mode;
            this.Arg = arg;
        }

        public Renlerio.Common.Utility.FractionFormatMode Mode { get; }
        public int Arg { get; }
        public string DisplayName { get; }

        public override string ToString()
        {
            return this.DisplayName;
        }
    }
}
