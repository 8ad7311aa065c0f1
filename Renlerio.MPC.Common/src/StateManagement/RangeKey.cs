using System;
using Renlerio.Core.Utility;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Represents a key used for mapped CalcEngine references.
    /// </summary>
    public class RangeKey : IEquatable<RangeKey>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="RangeKey"/>.
        /// </summary>
        public RangeKey(string modelId, string catId, string optionId, int? selectionInstanceId, string propId)
        {
            // No argument is validated; any field may be null, and equality and hashing treat null
            // as a distinct value.
            ModelId = modelId;
            CatId = catId;
            OptionId = optionId;
            SelectionInstanceId = selectionInstanceId;
            PropId = propId;
        }

        /// <summary>
        /// The configuration model's identification value.
        /// </summary>
        public string ModelId { get; }
        /// <summary>
        /// The category's identification value.
        /// </summary>
        public string CatId { get; }
        /// <summary>
        /// The category's option identification value.
        /// </summary>
        public string OptionId { get; }
        /// <summary>
        /// The configuration's option instance identification value.
        /// </summary>
        public int? SelectionInstanceId { get; }
        /// <summary>
        /// The property instance identification value.
        /// </summary>
        public string PropId { get; }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Fields are folded in constructor order with multiplier 397. Null fields are skipped,
            // so for example a key with only ModelId "x" hashes the same as one with only CatId
            // "x"; Equals still tells them apart.
            var hashCode = 0;

            if (ModelId != null)
                hashCode = (hashCode * 397) ^ ModelId.GetHashCode();

            if (CatId != null)
                hashCode = (hashCode * 397) ^ CatId.GetHashCode();

            if (OptionId != null)
                hashCode = (hashCode * 397) ^ OptionId.GetHashCode();

            if (SelectionInstanceId.HasValue)
                hashCode = (hashCode * 397) ^ SelectionInstanceId.GetHashCode();

            if (PropId != null)
                hashCode = (hashCode * 397) ^ PropId.GetHashCode();

            return hashCode;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj) => Equals(obj as RangeKey);
        /// <inheritdoc/>
        public bool Equals(RangeKey other)
        {
            // RangeKey does not overload ==, so this is a reference null check.
            if (other == null)
            {
                return false;
            }

            // Strings compare ordinally and two nulls are equal. Nullable == treats two missing
            // instance ids as equal and a missing id as unequal to any value.
            return string.Equals(ModelId, other.ModelId)
                && string.Equals(CatId, other.CatId)
                && string.Equals(OptionId, other.OptionId)
                && SelectionInstanceId == other.SelectionInstanceId
                && string.Equals(PropId, other.PropId);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Field order matches the constructor, so the text reads model, category, option,
            // instance, property.
            var delimited = new DelimitedString(":");
            delimited.Append(ModelId);
            delimited.Append(CatId);
            delimited.Append(OptionId);
            delimited.Append(SelectionInstanceId.HasValue ? SelectionInstanceId.ToString() : null);
            delimited.Append(PropId);
            return delimited.ToString();
        }
    }
}
