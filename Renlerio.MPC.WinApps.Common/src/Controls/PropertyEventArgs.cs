/*
 * Event data carrying the PropertySelectorItem an event concerns; Property stays settable after
 * construction.
 */
using System;

namespace Renlerio.MPC.WinApps.Common.Controls
{
    public class PropertyEventArgs : EventArgs
    {
        public PropertySelectorItem Property { get; set; }

        public PropertyEventArgs(PropertySelectorItem property)
        {
            Property = property;
        }
    }
}
