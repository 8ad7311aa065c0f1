/*
 * Immutable format string with a caption; the one-argument constructor uses the format as its own
 * caption, and ToString returns the caption so a list shows it without DisplayMember.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;



namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    internal sealed class CustomNumberPropertyFormat
    {
        internal CustomNumberPropertyFormat( string format )
            : this( format, format )
        {
        }

        internal CustomNumberPropertyFormat( string displayName, string format )
        {
            this.DisplayName = displayName;
            this.Format = format;
        }

        public string Format { get; }
        public string DisplayName { get; }

        public override string ToString()
        {
            return this.DisplayName;
        }
    }
}
