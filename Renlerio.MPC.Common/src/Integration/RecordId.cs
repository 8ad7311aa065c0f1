/*
 * Represents an identifier made of a required RID and an optional nested config path, where both
 * parts are compared, equated and hashed case-insensitively under the invariant culture. Ordering,
 * Equals and both CompareTo methods all route through one static compare, so they always agree.
 */
using System;

namespace Renlerio.MPC.Common.Integration
{
    public sealed class RecordId : IComparable, IEquatable<RecordId>, IComparable<RecordId>
    {
        public RecordId(string rid, string nestedConfigPath = null)
        {
            if (string.IsNullOrWhiteSpace(rid))
                throw new ArgumentException("Invalid RID designation.", nameof(rid));
            Rid = rid;
            // An empty path is stored as null, so empty and null give the same key and ToString
            // adds no colon.
            NestedConfigPath = string.IsNullOrEmpty(nestedConfigPath) ? null : nestedConfigPath;
        }
        public string Rid { get; }
        public string NestedConfigPath { get; }
        internal bool HasNestedConfigPath => NestedConfigPath != null;
        /// <summary>
        /// This counts as root when there is no path, or when the path is exactly three characters
        /// long.
        /// </summary>
        internal bool IsRootConfig => !HasNestedConfigPath || NestedConfigPath.Length == 3;

        public override string ToString() => HasNestedConfigPath ? $"{Rid}:{NestedConfigPath}" : Rid;
        /// <summary>
        /// XOR of the case-insensitive hashes keeps hashing consistent with compare.
        /// </summary>
        public override int GetHashCode() => HasNestedConfigPath
            ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(Rid) ^ StringComparer.InvariantCultureIgnoreCase.GetHashCode(NestedConfigPath)
            : StringComparer.InvariantCultureIgnoreCase.GetHashCode(Rid);

        private static int compare(RecordId x, RecordId y)
        {
            if (x is null && y is null) return 0;
            else if (x is null) return 1;
            else if (y is null) return -1;
            else
            {
                var result = string.Compare(x.Rid, y.Rid, StringComparison.InvariantCultureIgnoreCase);
                if (result == 0)
                {
                    // string.Compare ranks a null path below any non-null one, so a bare RID sorts
                    // before its nested paths.
                    result = string.Compare(x.NestedConfigPath, y.NestedConfigPath, StringComparison.InvariantCultureIgnoreCase);
                }
                return result;
            }
        }

        #region IComparable implementation

        int IComparable.CompareTo(object obj) => compare(this, obj as RecordId);

        #endregion

        #region IEquatable implementation

        /// <summary>
        /// A non-RecordId argument becomes null, and compare returns -1 for it, so the result is
        /// false.
        /// </summary>
        public override bool Equals(object obj) => ((IEquatable<RecordId>)this).Equals(obj as RecordId);

        bool IEquatable<RecordId>.Equals(RecordId other) => compare(this, other) == 0;

        #endregion

        #region IComparable<RecordId> implementation

        int IComparable<RecordId>.CompareTo(RecordId other) => compare(this, other);

        #endregion
    }
}
