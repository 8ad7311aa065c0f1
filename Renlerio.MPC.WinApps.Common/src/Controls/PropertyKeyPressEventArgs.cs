/*
 * Key-press event data that copies only the pressed character from another KeyPressEventArgs and
 * pairs it with a PropertySelectorItem.
 */
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Controls
{
    public class PropertyKeyPressEventArgs : KeyPressEventArgs
    {
        public PropertySelectorItem Property { get; set; }

        public PropertyKeyPressEventArgs(PropertySelectorItem property, KeyPressEventArgs e) : base(e.KeyChar)
        {
            Property = property;
        }
    }
}
