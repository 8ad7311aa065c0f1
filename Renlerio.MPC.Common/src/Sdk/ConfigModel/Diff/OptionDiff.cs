using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.Diff
{
    /// <seealso cref="Renlerio.MPC.Common.Sdk.ConfigModel.IDifference{Renlerio.MPC.Common.Sdk.ConfigModel.IOption}" />
    public class OptionDiff : IOption, IDifference<IOption>
    {
        /// <summary>
        /// Either side may be null but never both; null on the original side means the option is
        /// new, null on the updated side means it was removed.
        /// </summary>
        private readonly IOption _option1;
        private readonly IOption _option2;
        /// <summary>
        /// Starts empty and is filled only through AddSelection, so the selection diffs depend on
        /// whoever builds this object.
        /// </summary>
        private readonly List<SelectionDiff> _selections;

        internal OptionDiff(CategoryDiff category, IOption option1, IOption option2)
        {
            // At least one side must exist, because the values exposed here come from the updated
            // option, or from the original when the updated one is null.
            if (option1 == null && option2 == null) throw new ArgumentException($@"Both options cannot be NULL within an {nameof(OptionDiff)} object.");
            Category = category;
            _option1 = option1;
            _option2 = option2;
            _selections = new List<SelectionDiff>();

            createDiff();
        }

        /// <summary>
        /// Gets the final / NEW option.
        /// </summary>
        /// <value>
        /// The opt.
        /// </value>
        private IOption opt => _option2 ?? _option1;

        /// <summary>
        /// Returns null for an index out of range instead of throwing, e.g. index 3 on two
        /// selections gives null.
        /// </summary>
        private SelectionDiff getSelection(int index)
        {
            return index < 0 || index >= _selections.Count ? null : _selections[index];
        }
        #region IDifference

        /// <summary>
        /// Gets an object, from which the difference data can be obtained.
        /// </summary>
        /// <value>
        /// The OptionDiff
        /// </value>
        public IDifference<IOption> Diff => this;

        /// <summary>
        /// Gets the parent of the object who generated the difference.
        /// </summary>
        /// <value>
        /// The category.
        /// </value>
        public CategoryDiff Category { get; }
        /// <summary>
        /// Explicit implementation so the public property can return the more specific
        /// CategoryDiff.
        /// </summary>
        ICategory IOption.Category => Category;
        #endregion

        #region IOption

        /// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>
        /// The ID.
        /// </value>
        public string Id => opt.Id;

        /// <summary>
        /// Gets the runtime ID.
        /// </summary>
        /// <value>
        /// The runtime ID.
        /// </value>
        public string RuntimeId => opt.RuntimeId;

        /// <summary>
        /// Gets the selections.
        /// </summary>
        /// <value>
        /// The selections.
        /// </value>
        IEnumerable<ISelection> IOption.Selections => opt.Selections;

        /// <summary>
        /// Gets the selection count.
        /// </summary>
        /// <value>
        /// The selection count.
        /// </value>
        public int SelectionCount => opt.SelectionCount;

        /// <summary>
        /// Gets an enumeration of the configuration selections.
        /// </summary>
        /// <value>
        /// The configuration selections.
        /// </value>
        public IEnumerable<SelectionDiff> Selections => _selections;

        /// <summary>
        /// Reads from the selection diffs, while IOption.Selections and SelectionCount read from
        /// the underlying option, so the two can disagree.
        /// </summary>
        ISelection IOption.this[int index] => getSelection(index);
        IOption IDifference<IOption>.OriginalObj => _option1;
        IOption IDifference<IOption>.UpdatedObj => _option2;
        
        /// <inheritdoc />
        /// <summary>
        /// Checks to see if the difference exists in at least one of the included scopes.
        /// </summary>
        /// <param name="scope">The scope(s) to check for.</param>
        /// <param name="options">The options comparison options.</param>
        /// <returns>
        /// <c>true</c> if there are changes in the included scopes; otherwise <c>false</c>.
        /// </returns>
        public bool IsChanged(
            IncludeScope scope = IncludeScope.Object | IncludeScope.Category | IncludeScope.Option | IncludeScope.CatSelection | IncludeScope.OptSelection | IncludeScope.Property | IncludeScope.ChildConfig,
            ComparisonOptions options = ComparisonOptions.None) => calcHasDifferences(scope, options);
        /// <summary>
        /// New and deleted follow only from which side is null, so both are false when both options
        /// exist.
        /// </summary>
        bool IDifference<IOption>.IsNew => _option1 == null;
        bool IDifference<IOption>.IsDeleted => _option2 == null;
        /// <summary>
        /// Gets the selection value diffs for the specified index.
        /// </summary>
        /// <value>
        /// The SelectionDiff.
        /// </value>
        public SelectionDiff this[int index] => getSelection(index);
        #endregion

        internal void AddSelection(SelectionDiff diff) => _selections.Add(diff);
        /// <summary>
        /// The null-side check runs before any scope test, so an added or removed option counts as
        /// changed under any scope except None.
        /// </summary>
        private bool calcHasDifferences(IncludeScope scope, ComparisonOptions opt)
        {
            // if testing for no changes, return false right now.
            if (scope == IncludeScope.None) return false;

            // if one of the options is NULL...
            if (_option1 == null ^ _option2 == null) return true;

            // Safe to assert here because the XOR above has already returned when exactly one side
            // is null, and the constructor rejects both null.
            Debug.Assert(_option1 != null, "_option1 != null");
            Debug.Assert(_option2 != null, "_option2 != null");

            // are the IDs different?
            bool hasDifferences = _option1.Id != _option2.Id

                // are the selection counts different?
                || !opt.HasFlag(ComparisonOptions.IgnoreCounts)
                && _option1.SelectionCount != _option2.SelectionCount

                // if we still don't have an answer, next check the Configuration Selection Value Diffs
                || scope.HasFlag(IncludeScope.OptSelection) && _selections.Any(x => x.IsChanged(scope, opt));
            // The ID and count checks apply under any non-empty scope; only the selection diffs
            // are gated by the OptSelection flag.
            return hasDifferences;
        }
        /// <summary>
        /// Creates the diff.
        /// </summary>
        private void createDiff()
        {
            /* nothing more to do right now */
        }
    }
}
