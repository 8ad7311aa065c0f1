/*
 * Immutable pair of a publish set id and a price list id with value equality, so two instances
 * naming the same pair compare equal and hash alike, and can serve as a dictionary key.
 */
using System;
using System.Diagnostics;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using JetBrains.Annotations;

namespace Renlerio.MPC.Common.Documents
{
    [PublicAPI(ReviewStatus.Needed)]
    [DebuggerDisplay("PublishSet: {PublishSetId} PriceList: {PriceListId}")]
    public class PriceListFormatInfo : IEquatable<PriceListFormatInfo>
    {
        public PriceListFormatInfo(int publishSetId, int priceListId)
        {
            PublishSetId = publishSetId;
            PriceListId = priceListId;
        }

        public int PublishSetId { get; }
        public int PriceListId { get; }

        public bool Equals(PriceListFormatInfo other)
        {
            // No == overload is shown, so this is a reference null check; Equals(object) passes
            // null here for any argument that is not a PriceListFormatInfo, giving false.
            if (other == null)
                return false;
            else if (ReferenceEquals(this, other))
                return true;
            return PriceListId.Equals(other.PriceListId) &&
                PublishSetId.Equals(other.PublishSetId);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PriceListFormatInfo);
        }

        public override int GetHashCode()
        {
            Int32 xor1 = PublishSetId.GetHashCode();
            Int32 xor2 = PriceListId.GetHashCode();

            // Equal pairs always hash alike; int.GetHashCode returns the value itself, so (3, 5)
            // gives 3 ^ 5 = 6.
            return xor1 ^ xor2;
        }
    }
}
