/*
 * Drag-start event data that adds the dragged PropertySelectorItem to the mouse button and
 * optional dragged object that ItemDragEventArgs already carries.
 */
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Controls
{
    public class PropertyItemDragEventArgs : ItemDragEventArgs
    {
        public PropertySelectorItem Property { get; set; }

        public PropertyItemDragEventArgs(PropertySelectorItem property, MouseButtons button) : base(button)
        {
            Property = property;
        }

        public PropertyItemDragEventArgs(PropertySelectorItem property, MouseButtons button, object item) : base(button, item)
        {
            Property = property;
        }
    }
}
