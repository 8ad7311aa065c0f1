/*
 * Identifies a model within a series and publish set by adding a case-insensitive ModelId to
 * SeriesIdentifier. The constructor copies the publish set and series fields from a
 * SeriesIdentifier. Equality, hashing and the operators first defer to the base class and then
 * check ModelId, so two instances match only when publish set id, guid, series and model all
 * match.
 */
using System;
using System.Diagnostics;

namespace Renlerio.Core.Mpc.DataAccess.Identifiers
{
    [DebuggerDisplay("{SeriesId}.{ModelId} ({PublishSetId}:{PublishSetName}:{PublishSetGuid})")]
    public class ModelIdentifier : SeriesIdentifier, IModelIdentifier
    {
        // Specialized constructor for creating unspecified singleton
        /// <summary>
        /// Infrastructure: Do not call.
        /// </summary>
        protected ModelIdentifier()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="seriesId"></param>
        /// <param name="modelId"></param>
        public ModelIdentifier(SeriesIdentifier seriesId, string modelId) : base(seriesId, seriesId.SeriesId)
        {
            // Blank or whitespace model ids are rejected. A null seriesId fails earlier, when
            // seriesId.SeriesId is read for the base call. SeriesIdentifier.Unspecified fails in
            // the base constructor because its SeriesId is null.
            if (string.IsNullOrWhiteSpace(modelId)) throw new ArgumentException(@"modelId must not be NULL or Empty (use ModelIdentifier.Unspecified instead).", nameof(modelId));
            ModelId = modelId;
        }

        /// <summary>
        /// ModelId
        /// </summary>
        public string ModelId { get; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // The runtime types must match exactly, so a ModelVariantIdentifier passed in gives
            // false here.
            if (obj.GetType() != GetType()) return false;
            var other = obj as ModelIdentifier;
            return !ReferenceEquals(null, other) && Equals(other);
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // This uses the same OrdinalIgnoreCase comparer as Equals, so ids that differ only in
            // case hash alike. A null ModelId leaves the series hash unchanged.
            if (ModelId != null) hashCode = (hashCode * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(ModelId);
            return hashCode;
        }

        public bool Equals(ModelIdentifier other)
        {
            return base.Equals(other) && string.Equals(ModelId, other.ModelId, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return ModelId;
        }

        public static bool operator ==(ModelIdentifier a, ModelIdentifier b)
        {
            if (ReferenceEquals(null, a) && ReferenceEquals(null, b)) return true;
            if (ReferenceEquals(null, a) || ReferenceEquals(null, b)) return false;
            return a.Equals(b);
        }

        public static bool operator !=(ModelIdentifier a, ModelIdentifier b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Singleton representation of an unspecified or invalid model.
        /// </summary>
        public static ModelIdentifier Unspecified { get; } = new ModelIdentifier();
    }
}
