/*
 * Flags that narrow a comparison of configurations, and a difference interface that reports new,
 * deleted or changed objects within a chosen scope.
 */
using System;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.Diff
{
    [Flags]
    public enum ComparisonOptions
    {
        None = 0,
        IgnoreDates = 1 << 0,
        IgnoreId = 1 << 1,
        IgnoreRevision = 1 << 2,
        IgnoreLabels = 1 << 3,
        IgnoreSequence = 1 << 4,
        IgnoreCounts = 1 << 5,
        IgnoreLegacy = 1 << 6,
        IgnoreRuntimeOptionData = 1 << 7
    }

    /// <summary>
    /// Covariant (out T), so a difference over a derived type can be used where one over its base
    /// type is expected; IsChanged weighs both a scope and comparison options.
    /// </summary>
    public interface IDifference<out T>
    {
        T OriginalObj { get; }
        T UpdatedObj { get; }
        IDifference<T> Diff { get; }
        bool IsChanged(IncludeScope scope, ComparisonOptions options);
        bool IsNew { get; }
        bool IsDeleted { get; }
    }

    [Flags]
    public enum IncludeScope
    {
        None = 0,
        Object = 1 << 0,
        Category = 1 << 1,
        Option = 1 << 2,
        CatSelection = 1 << 3,
        OptSelection = 1 << 4,
        Property = 1 << 5,
        ChildConfig = 1 << 6,
        /// <summary>
        /// Full ORs all seven scope bits, giving value 127.
        /// </summary>
        Full = Object | Category | Option | CatSelection | OptSelection | Property | ChildConfig
    }
}
