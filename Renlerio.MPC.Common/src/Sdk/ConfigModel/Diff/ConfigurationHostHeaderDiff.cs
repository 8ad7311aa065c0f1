/*
 * Wraps an original and an updated host header so callers can read one header's name, value and
 * aggregation flag while also asking whether the pair is new, deleted or changed. Reads prefer the
 * updated header and fall back to the original; the change check returns false for scope None,
 * true when only one side exists, and otherwise compares the three fields.
 */
using System;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.Diff {

    public sealed class ConfigurationHostHeaderDiff : IConfigurationHostHeader, IDifference<IConfigurationHostHeader> {
        private readonly IConfigurationHostHeader _hostHeader1;
        private readonly IConfigurationHostHeader _hostHeader2;

        internal ConfigurationHostHeaderDiff(IConfigurationHostHeader hostHeader1, IConfigurationHostHeader hostHeader2) {
            if (hostHeader1 == null && hostHeader2 == null) throw new ArgumentException("Both configuration host headers cannot be NULL within a ConfigurationHostHeaderDiff object.");
            _hostHeader1 = hostHeader1;
            _hostHeader2 = hostHeader2;
        }

        /// <summary>
        /// returns the header, taking hostHeader2's value if not NULL, otherwise hostHeader1's value
        /// </summary>
        private IConfigurationHostHeader header {
            // When the header was deleted only the original remains, so Name, Value and
            // IsAggregated come from it.
            get { return _hostHeader2 ?? _hostHeader1; }
        }

        public IDifference<IConfigurationHostHeader> Diff => this;

        public string Name => header.Name;

        public string Value => header.Value;

        public bool IsAggregated => header.IsAggregated;

        #region IDifference<IConfigurationHostHeader> Members

        IConfigurationHostHeader IDifference<IConfigurationHostHeader>.OriginalObj => _hostHeader1;

        IConfigurationHostHeader IDifference<IConfigurationHostHeader>.UpdatedObj => _hostHeader2;

        /// <summary>
        /// Explicit implementation, so callers must hold the object as
        /// IDifference&lt;IConfigurationHostHeader&gt; to ask for changes.
        /// </summary>
        bool IDifference<IConfigurationHostHeader>.IsChanged(IncludeScope scope, ComparisonOptions opt) {
            return calcHasDifferences(scope);
        }

        bool IDifference<IConfigurationHostHeader>.IsNew => _hostHeader1 == null;

        bool IDifference<IConfigurationHostHeader>.IsDeleted => _hostHeader2 == null;

        #endregion IDifference<IConfigurationHostHeader> Members

        /// <summary>
        /// compares, depending on IncludeScope
        /// </summary>
        /// <param name="scope"></param>
        /// <returns>TRUE if there are differences; FALSE if no deltas are present</returns>
        private bool calcHasDifferences(IncludeScope scope) {
            if (scope == IncludeScope.None)
                return false;
            else if (_hostHeader1 == null ^ _hostHeader2 == null)
                return true;

            System.Diagnostics.Debug.Assert(_hostHeader1 != null, "_hostHeader1 != null");
            System.Diagnostics.Debug.Assert(_hostHeader2 != null, "_hostHeader2 != null");

            // Strings are compared with the string equality operator, which is ordinal and
            // case-sensitive, so headers differing only in letter case count as changed.
            bool hasDeltas =
                _hostHeader1.Name != _hostHeader2.Name ||
                _hostHeader1.Value != _hostHeader2.Value ||
                _hostHeader1.IsAggregated != _hostHeader2.IsAggregated;

            return hasDeltas;
        }
    }
}
