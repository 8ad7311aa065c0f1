/*
 * Pairs a label from the original configuration with the same label from the updated one. Either
 * side may be null for an added or removed label, but not both. Id and Description come from the
 * updated label when present. The change check compares only those two strings and ignores
 * comparison options.
 */
using System;
using System.Diagnostics;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.Diff
{
    /// <summary>
    /// Represents the differences between two labels within a configuration.
    /// </summary>
    public sealed class LabelDiff : ILabel, IDifference<ILabel>
    {
        // at least one of these two must not be NULL.
        private readonly ILabel _label1;

        /// <summary>
        /// The updated label, or null when the label was removed.
        /// </summary>
        private readonly ILabel _label2;

        internal LabelDiff(ILabel label1, ILabel label2)
        {
            // Rejecting a double null guarantees that the label accessor never returns null.
            if (label1 == null && label2 == null)
                throw new ArgumentException("Both labels cannot be NULL within a LabelDiff object.");
            _label1 = label1;
            _label2 = label2;
        }

        /// <summary>
        /// Prefer _label2 if not NULL, otherwise use _label1.
        /// </summary>
        private ILabel label
        {
            // The updated side wins, so a changed label reports its new description.
            get { return _label2 ?? _label1; }
        }

        #region implementation of ILabel

        public IDifference<ILabel> Diff
        {
            get { return this; }
        }

        public string Id
        {
            get { return label.Id; }
        }

        public string Description
        {
            get { return label.Description; }
        }

        #endregion implementation of ILabel

        #region IDifference<ILabel> implementation

        ILabel IDifference<ILabel>.OriginalObj
        {
            get { return _label1; }
        }

        ILabel IDifference<ILabel>.UpdatedObj
        {
            get { return _label2; }
        }

        /// <summary>
        /// The comparison options are dropped here; only the scope reaches calcHasDifferences.
        /// </summary>
        bool IDifference<ILabel>.IsChanged(IncludeScope scope, ComparisonOptions opt) => calcHasDifferences(scope);

        bool IDifference<ILabel>.IsNew
        {
            get { return _label1 == null; }
        }

        bool IDifference<ILabel>.IsDeleted
        {
            get { return _label2 == null; }
        }

        #endregion IDifference<ILabel> implementation

        private bool calcHasDifferences(IncludeScope scope)
        {
            if (scope == IncludeScope.None)
                return false;

            // A label present on only one side always counts as changed.
            if ((_label1 == null) ^ (_label2 == null))
                return true;

            Debug.Assert(_label1 != null, "_label1 != null");
            Debug.Assert(_label2 != null, "_label2 != null");

            // These comparisons use case-sensitive string equality. Labels that ConfigurationDiff
            // paired case-insensitively, but whose ids differ only in case, therefore count as
            // changed.
            var isChanged =
                _label1.Id != _label2.Id ||
                _label1.Description != _label2.Description;
            return isChanged;
        }
    }
}
