/*
 * Immutable caption and tag-name string set at construction; with no ToString override, a list
 * shows the caption only through DisplayMember.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;



namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    internal sealed class HtmlElementTag
    {
        internal HtmlElementTag( string displayName, string tagName )
        {
            this.DisplayName = displayName;
            this.TagName = tagName;
        }

        public string DisplayName { get; } 
        public string TagName { get; }


    }
}
