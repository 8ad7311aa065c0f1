using System;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Provides flags for how an object link is rendered.
    /// </summary>
    [Flags]
    public enum ObjectLinkStyle
    {
        /// <summary>
        /// A bitmask with one bit per style, so styles can be combined.
        /// </summary>
        StyleInherit = 1,
        Auto = 2,
        TextOnly = 4,
        ImageOnly = 8,
        Omit = 16,
        Placeholder = 32,
        Disabled = 64,
        DisplayInherit = 128,
        Overlay = 256,
        Dialog = 512,
    }
}
