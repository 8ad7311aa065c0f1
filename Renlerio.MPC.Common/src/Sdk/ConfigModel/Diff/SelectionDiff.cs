using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.Diff
{
    /// <seealso cref="Renlerio.MPC.Common.Sdk.ConfigModel.ISelection" />
    /// <seealso cref="Renlerio.MPC.Common.Sdk.ConfigModel.IDifference{Renlerio.MPC.Common.Sdk.ConfigModel.ISelection}" />
    public class SelectionDiff : ISelection, IDifference<ISelection>
    {
        private readonly ISelection _selection1;
        private readonly ISelection _selection2;
        /// <summary>
        /// Keyed by property ID, so properties can be found by ID or by position.
        /// </summary>
        private readonly KeyedList<SelectionPropertyDiff> _properties;
            
        internal SelectionDiff(OptionDiff option, ISelection selection1, ISelection selection2)
        {
            // The owning option must have an ID; a null option also fails this check, because
            // option?.Id yields null.
            if (option?.Id == null) throw new ArgumentException($@"A {nameof(SelectionDiff)} cannot be linked to a NULL option or an option with no ID.");
            // At least one selection is required, since every exposed value falls back from the
            // updated selection to the original.
            if (selection1 == null && selection2 == null) throw new ArgumentException($@"Both selections cannot be NULL within a {nameof(SelectionDiff)} object.");
            Option = option;
            _selection1 = selection1;
            _selection2 = selection2;
            _properties = new KeyedList<SelectionPropertyDiff>();

            // Builds the property diffs and the child config diff once, at construction, so later
            // changes to either selection are not reflected.
            createDiff();
        }
        
        /// <summary>
        /// Gets the final / NEW selection.
        /// </summary>
        /// <value>
        /// The sel.
        /// </value>
        private ISelection sel => _selection2 ?? _selection1;

        /// <summary>
        /// Gets the configuration property, if one exists.
        /// </summary>
        /// <param name="propertyId">The identifier.</param>
        /// <returns></returns>
        private SelectionPropertyDiff getProperty(string propertyId)
        {
            // Returns null for an unknown ID instead of throwing.
            return _properties.TryGetValue(propertyId, out var result) ? result : null;
        }
        /// <summary>
        /// Gets the selection property diff at the particular index.
        /// </summary>
        /// <value>
        /// <param name="index">The selection property index.</param>
        /// The property.
        /// </value>
        private SelectionPropertyDiff getProperty(int index)
        {
            // Returns null for an out-of-range index instead of throwing.
            return index < 0 || index >= _properties.Count ? null : _properties[index];
        }
        #region IDifference

        /// <summary>
        /// Gets an object, from which the difference data can be obtained.
        /// </summary>
        /// <value>
        /// The SelectionDiff
        /// </value>
        public IDifference<ISelection> Diff => this;

        /// <summary>
        /// Gets the difference between the two configurations.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        public ConfigurationDiff ChildConfig { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the selection description has been changed or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if has differences; otherwise, <c>false</c>.
        /// </value>
        public bool HasChangedDescription => _selection1?.Description != _selection2?.Description;

		/// <summary>
		/// Unlike IsChanged, this ignores the IgnoreSequence option and compares RecordSeq
		/// directly; it is also true when only one side exists.
		/// </summary>
		public bool HasChangedRecordSeq => _selection1?.RecordSeq != _selection2?.RecordSeq;
		#endregion

		#region ISelection
		IOption ISelection.Option => Option;
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id => sel.Id;

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description => sel.Description;

        /// <summary>
        /// Gets the runtime identifier.
        /// </summary>
        /// <value>
        /// The runtime identifier.
        /// </value>
        public string RuntimeId => sel.RuntimeId;

        /// <summary>
        /// Gets the runtime database identifier (RID).
        /// </summary>
        /// <value>
        /// The runtime database identifier.
        /// </value>
        public string Rid => sel.Rid;

        /// <summary>
        /// Gets the overall sequence number.
        /// </summary>
        /// <value>
        /// The overall sequence number.
        /// </value>
        public int OverallSeq => sel.OverallSeq;

        /// <summary>
        /// Gets the local (within the option) sequence number.
        /// </summary>
        /// <value>
        /// The local sequence number.
        /// </value>
        public int LocalSeq => sel.LocalSeq;

        /// <summary>
        /// Gets the record (order created) sequence number.
        /// </summary>
        /// <value>
        /// The record sequence number.
        /// </value>
        public int RecordSeq => sel.RecordSeq;

        /// <summary>
        /// Gets the child configuration.
        /// </summary>
        /// <value>
        /// The child configuration.
        /// </value>
        IConfiguration ISelection.ChildConfig => ChildConfig;

        /// <summary>
        /// Gets the number of properties.
        /// </summary>
        /// <value>
        /// The property count.
        /// </value>
        public int PropertyCount => _properties.Count;
        /// <summary>
        /// Lists the property diffs, which are the union of both sides' properties rather than the
        /// properties of either single selection.
        /// </summary>
        IEnumerable<ISelectionProperty> ISelection.Properties => _properties;
        bool ISelection.TryGetProperty(string propertyId, out ISelectionProperty result)
        {
            result = getProperty(propertyId);
            return result != null;
        }
        /// <summary>
        /// Gets the selection property for the given identifier.
        /// </summary>
        /// <value>The selection property.</value>
        /// <param name="propertyId">The selection property identifier.</param>
        ISelectionProperty ISelection.GetProperty(string propertyId) => getProperty(propertyId);
        ISelectionProperty ISelection.GetProperty(int index) => getProperty(index);
        ISelectionProperty ISelection.this[string propertyId] => getProperty(propertyId);
        ISelectionProperty ISelection.this[int index] => getProperty(index);
        #endregion

        ISelection IDifference<ISelection>.OriginalObj => _selection1;
        ISelection IDifference<ISelection>.UpdatedObj => _selection2;
        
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
            IncludeScope scope = IncludeScope.Full,
            ComparisonOptions options = ComparisonOptions.None) => calcHasDifferences(scope, options);
        bool IDifference<ISelection>.IsNew => _selection1 == null;
        bool IDifference<ISelection>.IsDeleted => _selection2 == null;
        /// <summary>
        /// Gets the option that this configuration selection value is associated with.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public OptionDiff Option { get; }
        /// <summary>
        /// Tries to get the configuration property diff associated with the selection.
        /// </summary>
        /// <param name="propertyId">The property identifier.</param>
        /// <param name="result">The property value.</param>
        /// <returns></returns>
        public bool TryGetProperty(string propertyId, out SelectionPropertyDiff result) => _properties.TryGetValue(propertyId, out result);
        /// <summary>
        /// Gets an enumeration of the configuration properties.
        /// </summary>
        /// <value>
        /// The configuration properties.
        /// </value>
        public IEnumerable<SelectionPropertyDiff> Properties => _properties;
        
        /// <summary>
        /// Gets the selection property diff for the given property identifier.
        /// </summary>
        /// <value>
        /// The <see cref="SelectionPropertyDiff" />.
        /// </value>
        /// <param name="propertyId">The property identifier.</param>
        public SelectionPropertyDiff GetProperty(string propertyId) => getProperty(propertyId);
        public SelectionPropertyDiff this[string propertyId] => getProperty(propertyId);
        public SelectionPropertyDiff this[int index] => getProperty(index);
        /// <summary>
        /// Sequence checks drop out under IgnoreSequence and the property-count check drops out
        /// under IgnoreCounts; the property diffs are compared only when scope includes Property.
        /// </summary>
        private bool calcHasDifferences(IncludeScope scope, ComparisonOptions opt)
        {
            // if testing for no changes, return false right now.
            if (scope == IncludeScope.None) return false;

            // if one of the selections is NULL...
            if (_selection1 == null ^ _selection2 == null) return true;

            // Both sides are non-null here, because the XOR returns early when exactly one is null
            // and the constructor rejects both null.
            Debug.Assert(_selection1 != null, "_selection1 != null");
            Debug.Assert(_selection2 != null, "_selection2 != null");

            // are the IDs, descriptions or RIDs different... or, does the child config exist on only one side?
            bool hasDifferences = _selection1.Id != _selection2.Id
                || _selection1.Description != _selection2.Description
                || _selection1.RuntimeId != _selection2.RuntimeId
                || _selection1.Rid != _selection2.Rid
                || (_selection1.ChildConfig == null ^ _selection2.ChildConfig == null)

                // what about the overall sequence number... has that, or the local sequence number changed?
                || !(opt.HasFlag(ComparisonOptions.IgnoreSequence) || _selection1.OverallSeq == _selection2.OverallSeq)
                || !(opt.HasFlag(ComparisonOptions.IgnoreSequence) || _selection1.LocalSeq == _selection2.LocalSeq)
			    || !(opt.HasFlag(ComparisonOptions.IgnoreSequence) || _selection1.RecordSeq == _selection2.RecordSeq)

				// are the property counts different?
				|| !opt.HasFlag(ComparisonOptions.IgnoreCounts)
                && _selection1.PropertyCount != _selection2.PropertyCount

                // if we still don't have an answer, next check the Configuration Property Diffs
                || scope.HasFlag(IncludeScope.Property) && _properties.Values.Any(x => x.IsChanged(scope, opt))

                // if we still don't have an answer, next check the Child Configs
                || ChildConfig?.Diff.IsChanged(scope, opt) == true
                ;
            // The child config diff exists only when at least one side has a child config, so the
            // null-conditional call is false when neither has one.
            return hasDifferences;
        }
        /// <summary>
        /// Creates the diff.
        /// </summary>
        private void createDiff()
        {
            // A missing selection contributes no property IDs, so the union comes only from the
            // side that exists.
            var sel1Props = _selection1?.Properties.Select(x => x.Id) ?? Enumerable.Empty<string>();
            var sel2Props = _selection2?.Properties.Select(x => x.Id) ?? Enumerable.Empty<string>();
            // IDs that differ only in case are merged, e.g. "Color" and "color" produce a single
            // diff. The lookup by TryGetProperty then has to match that same ID on each side.
            var propNames = IEnumerableExt.ConcatAll(new[] { sel1Props, sel2Props }).Distinct(StringComparer.InvariantCultureIgnoreCase);
            foreach (var propName in propNames)
            {
                ISelectionProperty sel1Prop = null;
                ISelectionProperty sel2Prop = null;
                _selection1?.TryGetProperty(propName, out sel1Prop);
                _selection2?.TryGetProperty(propName, out sel2Prop);
                var propDiff = new SelectionPropertyDiff(sel1Prop, sel2Prop);
                // Keys by the updated side's ID when it exists, otherwise by the original's, so
                // the key can differ in case from propName.
                _properties.Add(propDiff.Id, propDiff);
            }

            // A child config diff is created only when at least one side has a child config.
            ChildConfig = _selection1?.ChildConfig == null && _selection2?.ChildConfig == null
                ? null
                : new ConfigurationDiff(_selection1?.ChildConfig, _selection2?.ChildConfig);
        }
    }
}
