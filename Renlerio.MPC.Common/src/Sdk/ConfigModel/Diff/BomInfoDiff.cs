/*
 * Pairs an original and an updated IBomInfo, exposing the updated values (or the original ones
 * when the update is null) through IBomInfo while reporting through IDifference whether the pair
 * was added, deleted or changed. A change check first honours the scope, then treats a one-sided
 * null as a change, and otherwise compares the four fields.
 */
using System;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.Diff {

    public sealed class BomInfoDiff : IBomInfo, IDifference<IBomInfo> {
        private readonly IBomInfo _bomInfo1;
        private readonly IBomInfo _bomInfo2;

        internal BomInfoDiff(IBomInfo bomInfo1, IBomInfo bomInfo2) {
            // At least one side must exist; a null original marks an addition and a null update a
            // deletion, so both null would describe nothing.
            if (bomInfo1 == null && bomInfo2 == null) throw new ArgumentException("Both BomInfos cannot be NULL within a BomInfoDiff object.");
            _bomInfo1 = bomInfo1;
            _bomInfo2 = bomInfo2;
        }

        /// <summary>
        /// returns the bom info, taking bomInfo2's value if not NULL, otherwise bomInfo1's value
        /// </summary>
        private IBomInfo bi {
            // For a deleted entry the update is null, so the members below report the original's
            // values.
            get { return _bomInfo2 ?? _bomInfo1; }
        }

        public IDifference<IBomInfo> Diff => this;

        public Renlerio.MPC.Common.StateManagement.CategoryUsage Usage => bi.Usage;

        public string AssemblyCategoryId => bi.AssemblyCategoryId;

        public int Seq => bi.Seq;

        public bool LinkToParent => bi.LinkToParent;

        #region IDifference<IBomInfo> Members

        IBomInfo IDifference<IBomInfo>.OriginalObj => _bomInfo1;

        IBomInfo IDifference<IBomInfo>.UpdatedObj => _bomInfo2;

        public bool IsChanged(IncludeScope scope = IncludeScope.Full, ComparisonOptions options = ComparisonOptions.None) {
            return calcHasDifferences(scope);
        }

        bool IDifference<IBomInfo>.IsNew => _bomInfo1 == null;

        bool IDifference<IBomInfo>.IsDeleted => _bomInfo2 == null;

        #endregion IDifference<IBomInfo> Members

        /// <summary>
        /// compares, depending on IncludeScope
        /// </summary>
        /// <param name="scope"></param>
        /// <returns>TRUE if there are differences; FALSE if no deltas are present</returns>
        private bool calcHasDifferences(IncludeScope scope) {
            if (scope == IncludeScope.None)
                return false;
            else if (_bomInfo1 == null ^ _bomInfo2 == null)
                return true;

            System.Diagnostics.Debug.Assert(_bomInfo1 != null, "_bomInfo1 != null");
            System.Diagnostics.Debug.Assert(_bomInfo2 != null, "_bomInfo2 != null");

            bool hasDeltas =
                _bomInfo1.Usage != _bomInfo2.Usage ||
                _bomInfo1.AssemblyCategoryId != _bomInfo2.AssemblyCategoryId ||
                _bomInfo1.Seq != _bomInfo2.Seq ||
                _bomInfo1.LinkToParent != _bomInfo2.LinkToParent;

            return hasDeltas;
        }
    }
}
