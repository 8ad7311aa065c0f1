/*
 * Immutable format string with a caption; passing only the format makes it its own caption, so new
 * DateTimePattern("d") is listed as "d" because ToString returns the caption.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;



namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    internal sealed class DateTimePattern
    {
        internal DateTimePattern( string format )
            : this( format, format )
        {
        }

        internal DateTimePattern( string displayName, string format )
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
