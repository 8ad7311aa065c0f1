using System;
using System.Diagnostics;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.Diff
{
    /// <seealso cref="Renlerio.MPC.Common.Sdk.ConfigModel.IStaticProperty" />
    /// <seealso cref="Renlerio.MPC.Common.Sdk.ConfigModel.IDifference{Renlerio.MPC.Common.Sdk.ConfigModel.IStaticProperty}" />
    public sealed class StaticPropertyDiff : IStaticProperty, IProperty, IDifference<IStaticProperty>
    {
        /// <summary>
        /// Null on the original side marks an added static property; null on the updated side marks
        /// a removed one.
        /// </summary>
        private readonly IStaticProperty _catProp1;
        private readonly IStaticProperty _catProp2;

        internal StaticPropertyDiff(IStaticProperty catProp1, IStaticProperty catProp2)
        {
            // At least one side is required, because every exposed value falls back from the
            // updated property to the original.
            if (catProp1 == null && catProp2 == null) throw new ArgumentException($@"Both static properties cannot be NULL within a {nameof(StaticPropertyDiff)} object.");
            _catProp1 = catProp1;
            _catProp2 = catProp2;
        }

        /// <summary>
        /// Prefers the updated property, so a deleted property still reports its original values.
        /// </summary>
        private IStaticProperty catProp => _catProp2 ?? _catProp1;
        #region IDifference

        /// <summary>
        /// Gets the diff object.
        /// </summary>
        /// <value>
        ///The StaticPropertyDiff
        /// </value>
        public IDifference<IStaticProperty> Diff => this;
        #endregion

        #region IStaticProperty

        /// <summary>
        /// Gets the category where the property applies.
        /// </summary>
        /// <value>
        /// The property category.
        /// </value>
        public ICategory Category => catProp.Category;

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id => catProp.Id;

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value => catProp.Value;

        /// <summary>
        /// Gets a value indicating whether [hide].
        /// </summary>
        /// <value>
        ///   <c>true</c> if should hide; otherwise, <c>false</c>.
        /// </value>
        public bool Hide => catProp.Hide;

        /// <summary>
        /// Gets a value indicating whether this instance is overridden.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is overridden; otherwise, <c>false</c>.
        /// </value>
        public bool IsOverridden => catProp.IsOverridden;

        /// <summary>
        /// Gets a value indicating whether this instance is time zone independent.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is time zone independent; otherwise, <c>false</c>.
        /// </value>
        public bool IsTimeZoneIndependent => catProp.IsTimeZoneIndependent;
        
        /// <summary>
        /// Gets a value indicating whether this instance is runtime only.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is runtime only; otherwise, <c>false</c>.
        /// </value>
        public bool IsRuntimeOnly => catProp.IsRuntimeOnly;
        #endregion

        /// <summary>
        /// Checks to see if the value has changed...that is, if it's NULL on either side and not NULL on
        /// the other side.
        /// </summary>
        /// <value>
        /// <c>true</c> if it has changed; otherwise <c>false</c>.
        /// </value>
        public bool HasChangedValue => _catProp1?.Value != _catProp2?.Value;
        /// <summary>
        /// These expose the raw sides so callers can tell additions and removals apart from
        /// modifications.
        /// </summary>
        IStaticProperty IDifference<IStaticProperty>.OriginalObj => _catProp1;
        IStaticProperty IDifference<IStaticProperty>.UpdatedObj => _catProp2;
        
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
        /// The comparison options are ignored for static properties; only the scope decides whether
        /// to compare.
        /// </summary>
        bool IDifference<IStaticProperty>.IsNew => _catProp1 == null;
        bool IDifference<IStaticProperty>.IsDeleted => _catProp2 == null;

        /// <summary>
        /// IsOverridden is not compared, so a change only in the override state does not count as a
        /// difference.
        /// </summary>
        private bool calcHasDifferences(IncludeScope scope)
        {
            // if testing for no changes, return false right now.
            if (scope == IncludeScope.None) return false;

            // if one of the static properties is NULL...
            if (_catProp1 == null ^ _catProp2 == null) return true;

            // Both sides are non-null here, because the XOR returns early when exactly one is null
            // and the constructor rejects both null.
            Debug.Assert(_catProp1 != null, "_catProp1 != null");
            Debug.Assert(_catProp2 != null, "_catProp2 != null");

            // were the IDs, hide set, TZ independence, runtime only set -- or the value -- changed?
            bool hasDifferences = _catProp1.Id != _catProp2.Id
                || _catProp1.Hide != _catProp2.Hide
                || _catProp1.IsTimeZoneIndependent != _catProp2.IsTimeZoneIndependent
                || _catProp1.IsRuntimeOnly != _catProp2.IsRuntimeOnly
                || _catProp1.Value != _catProp2.Value;
            // Value uses string equality, so it is case-sensitive and a null value differs from an
            // empty one.
            return hasDifferences;
        }
    }
}
