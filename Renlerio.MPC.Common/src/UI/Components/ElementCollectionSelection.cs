using System;

namespace Renlerio.MPC.Common.UI.Components
{
    /// <summary>
    /// Used in <see cref="ElementCollection{T}"/>.<see cref="ElementCollection{T}.GetKeyValues"/>.
    /// </summary>
    [Flags]
    public enum ElementCollectionSelection
    {
        /// <summary>
        /// Any (3) is Attributes | Content; All (4) is its own bit and not the union of the others.
        /// </summary>
        None = 0,
        Attributes = 1,
        Content = 2,
        All = 4,
        Any = 3,
    }
}
