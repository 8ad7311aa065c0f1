/*
 * Identifies a series within a publish set by adding a SeriesId to PublishSetIdentifier. Both
 * public constructors first build the publish set part and then reject a blank series id. Equality
 * and hashing combine the base's PublishSetId and guid with SeriesId compared by
 * OrdinalIgnoreCase, and PublishSetName plays no part. The protected constructor leaves SeriesId
 * null; Unspecified and the protected constructors of derived classes use it.
 */
using System;
using System.Diagnostics;

namespace Renlerio.Core.Mpc.DataAccess.Identifiers
{
    [DebuggerDisplay("{SeriesId} ({PublishSetId}:{PublishSetName}:{PublishSetGuid})")]
    public class SeriesIdentifier : PublishSetIdentifier, ISeriesIdentifier
    {
        // Specialized constructor for creating unspecified singleton
        /// <summary>
        /// Infrastructure: Do not call.
        /// </summary>
        protected SeriesIdentifier()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="pubSet"></param>
        /// <param name="seriesId"></param>
        public SeriesIdentifier(IPublishSetIdentifier pubSet, string seriesId) : base(pubSet)
        {
            // The base constructor runs first, so a null pubSet throws its ArgumentException
            // before this check. The copied PublishSetId is clamped to at least -1, and Unresolved
            // is true only when it equals -1.
            if (string.IsNullOrWhiteSpace(seriesId)) throw new ArgumentException(@"seriesId must not be NULL or Empty (use SeriesIdentifier.Unspecified instead).", nameof(seriesId));
            SeriesId = seriesId;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="publishSetId"></param>
        /// <param name="publishSetGuid"></param>
        /// <param name="publishSetName"></param>
        /// <param name="seriesId"></param>
        public SeriesIdentifier(int publishSetId, Guid publishSetGuid, string publishSetName, string seriesId) : base(publishSetId, publishSetGuid, publishSetName)
        {
            if (string.IsNullOrWhiteSpace(seriesId)) throw new ArgumentException(@"seriesId must not be NULL or Empty (use SeriesIdentifier.Unspecified instead).", nameof(seriesId));
            SeriesId = seriesId;
        }

        /// <summary>
        /// SeriesId
        /// </summary>
        public string SeriesId { get; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            var other = obj as SeriesIdentifier;
            return !ReferenceEquals(null, other) && Equals(other);
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // Example: PublishSetId 5 hashes to 5, so the result is 1985 XOR the case-insensitive
            // hash of SeriesId. A null SeriesId, as on Unspecified, leaves only the base hash,
            // which is -1 there.
            if (SeriesId != null) hashCode = (hashCode * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(SeriesId);
            return hashCode;
        }

        public bool Equals(SeriesIdentifier other)
        {
            // Only PublishSetId, PublishSetGuid and SeriesId are compared, so two series with
            // different PublishSetName still count as equal.
            return base.Equals(other) && string.Equals(SeriesId, other.SeriesId, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return SeriesId;
        }

        public static bool operator ==(SeriesIdentifier a, SeriesIdentifier b)
        {
            if (ReferenceEquals(null, a) && ReferenceEquals(null, b)) return true;
            if (ReferenceEquals(null, a) || ReferenceEquals(null, b)) return false;
            return a.Equals(b);
        }

        public static bool operator !=(SeriesIdentifier a, SeriesIdentifier b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Singleton representation of an unspecified or invalid series.
        /// </summary>
        public static SeriesIdentifier Unspecified { get; } = new SeriesIdentifier();
    }
}
