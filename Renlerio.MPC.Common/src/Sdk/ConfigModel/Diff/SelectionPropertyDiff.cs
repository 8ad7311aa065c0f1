using System;
using System.Diagnostics;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.Diff
{
    /// <seealso cref="Renlerio.MPC.Common.Sdk.ConfigModel.ISelectionProperty" />
    /// <seealso cref="Renlerio.MPC.Common.Sdk.ConfigModel.IDifference{Renlerio.MPC.Common.Sdk.ConfigModel.ISelectionProperty}" />
    public sealed class SelectionPropertyDiff : ISelectionProperty, IProperty, IDifference<ISelectionProperty>
    {
        /// <summary>
        /// Null on the original side means the property was added; null on the updated side means
        /// it was removed.
        /// </summary>
        private readonly ISelectionProperty _selProp1;
        private readonly ISelectionProperty _selProp2;

        internal SelectionPropertyDiff(ISelectionProperty selProp1, ISelectionProperty selProp2)
        {
            // At least one side is required, since every exposed value falls back from the updated
            // property to the original.
            if (selProp1 == null && selProp2 == null) throw new ArgumentException($@"Both selection properties cannot be NULL within a {nameof(SelectionPropertyDiff)} object.");
            _selProp1 = selProp1;
            _selProp2 = selProp2;
        }

        /// <summary>
        /// Prefers the updated property, so a deleted property still reports its original values.
        /// </summary>
        private ISelectionProperty selProp => _selProp2 ?? _selProp1;
        #region IDifference

        /// <summary>
        /// Gets the diff object.
        /// </summary>
        /// <value>
        ///The SelectionPropertyDiff.
        /// </value>
        public IDifference<ISelectionProperty> Diff => this;
        #endregion

        #region ISelectionProperty
        /// <summary>
        /// Gets the selection.
        /// </summary>
        /// <value>
        /// The selection.
        /// </value>
        public ISelection Selection => selProp.Selection;

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id => selProp.Id;

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value => selProp.Value;

        /// <summary>
        /// Gets a value indicating whether [hide].
        /// </summary>
        /// <value>
        ///   <c>true</c> if should hide; otherwise, <c>false</c>.
        /// </value>
        public bool Hide => selProp.Hide;

        /// <summary>
        /// Gets a value indicating whether this instance is overridden.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is overridden; otherwise, <c>false</c>.
        /// </value>
        public bool IsOverridden => selProp.IsOverridden;

        /// <summary>
        /// Gets a value indicating whether this instance is time zone independent.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is time zone independent; otherwise, <c>false</c>.
        /// </value>
        public bool IsTimeZoneIndependent => selProp.IsTimeZoneIndependent;
        
        /// <summary>
        /// Gets a value indicating whether this instance is runtime only.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is runtime only; otherwise, <c>false</c>.
        /// </value>
        public bool IsRuntimeOnly => selProp.IsRuntimeOnly;
        #endregion

        /// <summary>
        /// Checks to see if the value has changed...that is, if it's NULL on either side and not NULL on
        /// the other side.
        /// </summary>
        /// <value>
        /// <c>true</c> if it has changed; otherwise <c>false</c>.
        /// </value>
        public bool HasChangedValue => _selProp1?.Value != _selProp2?.Value;
        /// <summary>
        /// These expose the raw sides so callers can tell additions and removals apart from
        /// modifications.
        /// </summary>
        ISelectionProperty IDifference<ISelectionProperty>.OriginalObj => _selProp1;
        ISelectionProperty IDifference<ISelectionProperty>.UpdatedObj => _selProp2;
        
        /// <summary>
        /// Checks to see if the difference exists in at least one of the included scopes.
        /// </summary>
        /// <param name="scope">The scope(s) to check for.</param>
        /// <param name="options">The options comparison options.</param>
        /// <returns>
        ///   <c>true</c> if there are changes in the included scopes; otherwise <c>false</c>.
        /// </returns>
        public bool IsChanged(
            IncludeScope scope = IncludeScope.Full,
            ComparisonOptions options = ComparisonOptions.None) => calcHasDifferences(scope);
        /// <summary>
        /// The comparison options are ignored for properties; only the scope decides whether to
        /// compare.
        /// </summary>
        bool IDifference<ISelectionProperty>.IsNew => _selProp1 == null;
        bool IDifference<ISelectionProperty>.IsDeleted => _selProp2 == null;

        /// <summary>
        /// IsOverridden is not compared, so a change only in the override state does not count as a
        /// difference.
        /// </summary>
        private bool calcHasDifferences(IncludeScope scope)
        {
            // if testing for no changes, return false right now.
            if (scope == IncludeScope.None) return false;

            // if one of the selection properties is NULL...
            if (_selProp1 == null ^ _selProp2 == null) return true;

            // Both sides are non-null here, because the XOR returns early when exactly one is null
            // and the constructor rejects both null.
            Debug.Assert(_selProp1 != null, "_selProp1 != null");
            Debug.Assert(_selProp2 != null, "_selProp2 != null");

            // were the IDs, hide set, TZ independence, runtime only set -- or the value -- changed?
            bool hasDifferences = _selProp1.Id != _selProp2.Id
                || _selProp1.Hide != _selProp2.Hide
                || _selProp1.IsTimeZoneIndependent != _selProp2.IsTimeZoneIndependent
                || _selProp1.IsRuntimeOnly != _selProp2.IsRuntimeOnly
                || _selProp1.Value != _selProp2.Value;
            // Value uses string equality, so it is case-sensitive and a null value differs from an
            // empty one.
            return hasDifferences;
        }
    }
}
