using System;
using System.Collections.Generic;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// A column of a picker's popup query and why it is there: shown (Display), used by the filter
    /// formula (Filter), or both.
    /// </summary>
    internal sealed class FilterFormulaColumnWrapper
    {
        [Flags]
        public enum PropFlag
        {
            None = 0,
            Display = 1,
            Filter = 2,
        }

        public FilterFormulaColumnWrapper(FilterFormulaColumnInfo columnInfo, PropFlag flags)
        {
            ColumnInfo = columnInfo;
            Flags = flags;
        }

        public FilterFormulaColumnInfo ColumnInfo { get; }

        public PropFlag Flags { get; internal set; }

        public static bool ContainsFlag(PropFlag flags, PropFlag flag) => (flags & flag) == flag;
    }

    /// <summary>
    /// The columns of a popup query in the order they were first added; a column added again (by
    /// name, without regard to case) only gains the new flag.
    /// </summary>
    internal sealed class FilterFormulaColumnWrapperList
    {
        private readonly List<FilterFormulaColumnWrapper> _columns = new List<FilterFormulaColumnWrapper>();
        private readonly CaseInsensitiveDictionary<FilterFormulaColumnWrapper> _byName = new CaseInsensitiveDictionary<FilterFormulaColumnWrapper>();

        public void Add(FilterFormulaColumnInfo column, FilterFormulaColumnWrapper.PropFlag flag)
        {
            if (_byName.TryGetValue(column.Name, out var existing))
            {
                existing.Flags |= flag;
                return;
            }
            var wrapper = new FilterFormulaColumnWrapper(column, flag);
            _columns.Add(wrapper);
            _byName.Add(column.Name, wrapper);
        }

        /// <summary>
        /// A property that the filter names but no display column carries comes in as a column of
        /// its own name, without type or format.
        /// </summary>
        public void Add(string propId, FilterFormulaColumnWrapper.PropFlag flag)
        {
            if (_byName.TryGetValue(propId, out var existing))
                existing.Flags |= flag;
            else
                Add(new FilterFormulaColumnInfo(propId, propId, null, null), flag);
        }

        public IEnumerable<FilterFormulaColumnWrapper> EnumColumns() => _columns;
    }
}
