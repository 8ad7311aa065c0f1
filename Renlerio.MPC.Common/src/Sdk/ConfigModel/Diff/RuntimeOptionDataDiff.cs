/*
 * Pairs an original and an updated option table and lets callers read it through
 * IRuntimeOptionData, forwarding each read shown here to the updated table, or to the original
 * when the update is null. Through IDifference it tells whether the table was added, deleted or
 * changed. The change check weighs scope first, then one-sided nulls, then counts, the ordering of
 * columns, options and deleted options, and finally the values stored under each option id, with
 * ComparisonOptions relaxing the count and ordering tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.Diff {

    public sealed class RuntimeOptionDataDiff : IRuntimeOptionData, IDifference<IRuntimeOptionData> {
        private readonly IRuntimeOptionData _runtimeOptionData1;
        private readonly IRuntimeOptionData _runtimeOptionData2;

        internal RuntimeOptionDataDiff(IRuntimeOptionData runtimeOptionData1, IRuntimeOptionData runtimeOptionData2) {
            if (runtimeOptionData1 == null && runtimeOptionData2 == null) throw new ArgumentException("Both RuntimeOptionData objects cannot be NULL within a RuntimeOptionDataDiff object.");
            _runtimeOptionData1 = runtimeOptionData1;
            _runtimeOptionData2 = runtimeOptionData2;
        }

        /// <summary>
        /// returns the rod, taking runtimeOptionData2's value if not NULL, otherwise runtimeOptionData1's value
        /// </summary>
        private IRuntimeOptionData rod {
            // Because the constructor rejects two nulls, this never yields null, so the forwarding
            // members below need no null checks.
            get { return _runtimeOptionData2 ?? _runtimeOptionData1; }
        }

        #region IRuntimeOptionData Members

        public IDifference<IRuntimeOptionData> Diff => this;

        public IEnumerable<string> Columns => rod.Columns;

        public int ColumnCount => rod.ColumnCount;

        public string this[int index] => rod[index];

        public string GetColumn(int index) {
            return rod.GetColumn(index);
        }

        public IEnumerable<string> Options => rod.Options;

        public int OptionCount => rod.OptionCount;

        public bool HasOption(string optionId) {
            return rod.HasOption(optionId);
        }

        IEnumerable<(string columnName, string value)> IRuntimeOptionData.OptionValues(string optionId) {
            return rod.OptionValues(optionId);
        }

        IEnumerable<string> IRuntimeOptionData.RawOptionValues(string optionId) {
            return rod.RawOptionValues(optionId);
        }

        public bool TryGetValue(string optionId, string columnName, out string value) {
            return rod.TryGetValue(optionId, columnName, out value);
        }

        public bool TryGetValue(string optionId, int columnIndex, out string value) {
            return rod.TryGetValue(optionId, columnIndex, out value);
        }

        public string GetValue(string optionId, string columnName) {
            return rod.GetValue(optionId, columnName);
        }

        public string GetValue(string optionId, int columnIndex) {
            return rod.GetValue(optionId, columnIndex);
        }

        public void SetValue(string optionId, string columnName, string value) {
            return;
        }

        public void SetValue(string optionId, int columnIndex, string value) {
            return;
        }

        public IEnumerable<string> DeletedOptions => rod.DeletedOptions;

        public int DeletedOptionCount => rod.DeletedOptionCount;

        public string GetDeletedOption(int index) {
            return rod.GetDeletedOption(index);
        }

        #endregion IRuntimeOptionData Members

        #region IDifference<IRuntimeOptionData> Members

        IRuntimeOptionData IDifference<IRuntimeOptionData>.OriginalObj => _runtimeOptionData1;

        IRuntimeOptionData IDifference<IRuntimeOptionData>.UpdatedObj => _runtimeOptionData2;

        /// <summary>
        /// Returns false for scope None before any table member is read; the options only take
        /// effect when both tables are present.
        /// </summary>
        public bool IsChanged(IncludeScope scope = IncludeScope.Full, ComparisonOptions options = ComparisonOptions.None) {
            return calcHasDifferences(scope, options);
        }

        bool IDifference<IRuntimeOptionData>.IsNew => _runtimeOptionData1 == null;

        bool IDifference<IRuntimeOptionData>.IsDeleted => _runtimeOptionData2 == null;

        #endregion IDifference<IRuntimeOptionData> Members

        /// <summary>
        /// compares, depending on IncludeScope
        /// </summary>
        /// <param name="scope"></param>
        /// <returns>TRUE if there are differences; FALSE if no deltas are present</returns>
        private bool calcHasDifferences(IncludeScope scope, ComparisonOptions opt) {
            if (scope == IncludeScope.None)
                return false;
            else if (_runtimeOptionData1 == null ^ _runtimeOptionData2 == null)
                return true;

            System.Diagnostics.Debug.Assert(_runtimeOptionData1 != null, "_runtimeOptionData1 != null");
            System.Diagnostics.Debug.Assert(_runtimeOptionData2 != null, "_runtimeOptionData2 != null");

            // Changed if the counts differ (unless IgnoreCounts is set), if columns, options or
            // deleted options do not line up, or if any option's values differ. With
            // IgnoreSequence, columns and deleted options are compared as sorted lists and the
            // option ordering test is skipped, leaving option membership to
            // checkRuntimeOptionValues. The value check runs only when the structural part found
            // no difference, because || short-circuits.
            bool hasDeltas =
                !(
                    (
                        opt.HasFlag(ComparisonOptions.IgnoreCounts) ||
                        (
                            _runtimeOptionData1.ColumnCount == _runtimeOptionData2.ColumnCount &&
                            _runtimeOptionData1.OptionCount == _runtimeOptionData2.OptionCount &&
                            _runtimeOptionData1.DeletedOptionCount == _runtimeOptionData2.DeletedOptionCount
                        )
                    ) &&
                    (
                        sequenceEquiv(opt.HasFlag(ComparisonOptions.IgnoreSequence), _runtimeOptionData1.Columns, _runtimeOptionData2.Columns) &&
                        (opt.HasFlag(ComparisonOptions.IgnoreSequence) || sequenceEquiv(false, _runtimeOptionData1.Options, _runtimeOptionData2.Options)) &&
                        sequenceEquiv(opt.HasFlag(ComparisonOptions.IgnoreSequence), _runtimeOptionData1.DeletedOptions, _runtimeOptionData2.DeletedOptions)
                    )
                ) ||
                !checkRuntimeOptionValues();

            return hasDeltas;
        }

        private bool sequenceEquiv<T>(bool ignoreOrdering, IEnumerable<T> orig, IEnumerable<T> upd) {
            // With ignoreOrdering both sides are sorted with the default comparer before
            // comparing, so this checks equal contents with duplicates counted: [b,a] matches
            // [a,b], but [a,a,b] does not match [a,b,b].
            return ignoreOrdering ?
                orig.OrderBy(x => x).SequenceEqual(upd.OrderBy(x => x)) :
                orig.SequenceEqual(upd);
        }

        private bool checkRuntimeOptionValues() {
            var ro1 = _runtimeOptionData1.Options;
            var ro2 = _runtimeOptionData2.Options;
            // Union drops repeated ids, so if its length differs from either side's count the
            // option sets are not the same; e.g. options {a,b} and {a,c} give a union of three
            // against counts of two.
            var ros = ro1.Union(ro2).ToArray();

            if (ros.Length != _runtimeOptionData1.OptionCount || ros.Length != _runtimeOptionData2.OptionCount)
                return false;

            bool equivOptions = true;
            foreach (var ro in ros) {
                // Values for an option are compared in stored order as (column, value) pairs, and
                // the loop stops at the first option that differs.
                if (!sequenceEquiv(false, _runtimeOptionData1.OptionValues(ro), _runtimeOptionData2.OptionValues(ro))) {
                    equivOptions = false;
                    break;
                }
            }

            return equivOptions;
        }
    }
}
