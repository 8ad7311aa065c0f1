/*
 * Identifies a variant of a model by adding a ModelVariantId to ModelIdentifier. Both constructors
 * go through ModelIdentifier's, which checks the model id, and that in turn runs the series check.
 * The variant id itself is stored without a check, so it may be null or blank. Equality and
 * hashing extend the model's and compare ModelVariantId without regard to case.
 */
using System;
using System.Diagnostics;

namespace Renlerio.Core.Mpc.DataAccess.Identifiers
{
    [DebuggerDisplay("{SeriesId}.{ModelId}.{ModelVariantId} ({PublishSetId}:{PublishSetName}:{PublishSetGuid})")]
    public class ModelVariantIdentifier : ModelIdentifier, IModelVariantIdentifier
    {
        // Specialized constructor for creating unspecified singleton
        /// <summary>
        /// Infrastructure: Do not call.
        /// </summary>
        protected ModelVariantIdentifier()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="seriesId"></param>
        /// <param name="modelId"></param>
        /// <param name="modelVariantId"></param>
        public ModelVariantIdentifier(SeriesIdentifier seriesId, string modelId, string modelVariantId) : base(seriesId, modelId)
        {
            ModelVariantId = modelVariantId;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="modelId"></param>
        /// <param name="modelVariantId"></param>
        public ModelVariantIdentifier(ModelIdentifier modelId, string modelVariantId) : base(modelId, modelId.ModelId)
        {
            // The ModelIdentifier is passed as the series, which carries its publish set and
            // SeriesId along. ModelIdentifier.Unspecified is rejected because its null SeriesId
            // fails the series check.
            ModelVariantId = modelVariantId;
        }

        /// <summary>
        /// ModelVariantId
        /// </summary>
        public string ModelVariantId { get; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // The as cast yields null for any object that is not a ModelVariantIdentifier,
            // including a plain ModelIdentifier, so the result is false.
            var other = obj as ModelVariantIdentifier;
            return !ReferenceEquals(null, other) && Equals(other);
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            if (ModelVariantId != null) hashCode = (hashCode * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(ModelVariantId);
            return hashCode;
        }

        public bool Equals(ModelVariantIdentifier other)
        {
            // A null other is handled down the chain: PublishSetIdentifier.Equals returns false
            // and the && stops there. Two null variant ids count as equal.
            return base.Equals(other) && string.Equals(ModelVariantId, other.ModelVariantId, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return ModelVariantId;
        }

        public static bool operator ==(ModelVariantIdentifier a, ModelVariantIdentifier b)
        {
            if (ReferenceEquals(null, a) && ReferenceEquals(null, b)) return true;
            if (ReferenceEquals(null, a) || ReferenceEquals(null, b)) return false;
            return a.Equals(b);
        }

        public static bool operator !=(ModelVariantIdentifier a, ModelVariantIdentifier b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Singleton representation of an unspecified or invalid model variant.
        /// </summary>
        public static ModelVariantIdentifier Unspecified { get; } = new ModelVariantIdentifier();
    }
}
