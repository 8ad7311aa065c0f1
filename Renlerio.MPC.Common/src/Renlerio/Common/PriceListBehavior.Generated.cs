/*
 * Flags for price-list behaviour; None and Default are both zero, so either names the no-flag
 * value.
 */
using System;

namespace Renlerio.Common
{
    /// <summary> Flags. </summary>
    [Flags()]
    public enum PriceListBehavior
    {
        None = 0,
        Default = 0,
        Exclusive = 1
    }
}
