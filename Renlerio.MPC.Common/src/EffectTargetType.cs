/*
 * Short code strings for the kinds of effect target, such as category, option, price or
 * composition. Property is marked obsolete, and null is to be used in its place.
 */
using System;

namespace Renlerio.MPC.Common
{
    internal static class EffectTargetType
    {
        internal static readonly string Category = ("C");
        internal static readonly string Option = ("O");
        internal static readonly string OptionSort = ("OS");
        internal static readonly string NoneOption = ("~");
        internal static readonly string Composition = ("CO");
        internal static readonly string Price = ("$");
        internal static readonly string OptionGrid = ("G");

        [Obsolete("The Property ('P') value has been deprecated; use NULL instead.")]
        internal static readonly string Property = ("P");
    }
}
