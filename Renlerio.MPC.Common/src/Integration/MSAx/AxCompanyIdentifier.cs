/*
 * Represents a company either by name or as one of two reserved markers, Unspecified and Prompt,
 * each a single shared instance. Callers can test for a marker by reference, because Clone and
 * deserialization both return the shared instance rather than a copy. Named companies are copied
 * freely.
 */
using System;
using System.Runtime.Serialization;

namespace Renlerio.MPC.Common.Integration.MSAx
{
    [Serializable]
    public sealed class AxCompanyIdentifier : ICloneable, IObjectReference
    {
        /// <summary>
        /// Reservation is tracked here rather than through the name, so new
        /// AxCompanyIdentifier(null) stays an ordinary, non-reserved company even though its Name
        /// equals a marker's.
        /// </summary>
        private readonly ReservedType _reservedType = ReservedType.NotReserved;
        private readonly string _name;

        public static AxCompanyIdentifier Unspecified => _unspecified;

        public static AxCompanyIdentifier Prompt => _prompt;

        /// <summary>
        /// Reserved markers carry a null name; only the two static markers below are built through
        /// this constructor.
        /// </summary>
        private AxCompanyIdentifier(ReservedType reservedType
            ) : this((string)null)
        {
            _reservedType = reservedType;
        }

        public AxCompanyIdentifier(string name)
        {
            _name = name;
        }

        public string Name => _name;

        private static readonly AxCompanyIdentifier _unspecified = new AxCompanyIdentifier(ReservedType.Unspecified);
        private static readonly AxCompanyIdentifier _prompt = new AxCompanyIdentifier(ReservedType.Prompt);

        object ICloneable.Clone()
        {
            return Clone();
        }

        public AxCompanyIdentifier Clone()
        {
            return ReferenceEquals(this, Unspecified) ? Unspecified : ReferenceEquals(this, Prompt) ? Prompt : new AxCompanyIdentifier(_name);
        }

        /// <summary>
        /// A deserialized reserved company is replaced by its shared instance, so reference
        /// comparison against Unspecified or Prompt holds after a round trip.
        /// </summary>
        object IObjectReference.GetRealObject(StreamingContext context)
        {
            return _reservedType == ReservedType.Unspecified ? Unspecified : _reservedType == ReservedType.Prompt ? Prompt : this;
        }

        private enum ReservedType
        {
            NotReserved,
            Unspecified,
            Prompt
        }
    }
}
