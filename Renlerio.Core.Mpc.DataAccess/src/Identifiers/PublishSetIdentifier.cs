using System;
using System.Diagnostics;

namespace Renlerio.Core.Mpc.DataAccess.Identifiers
{
    /// <summary>
    /// Equality uses both id and guid, while the hash uses only the id; that is consistent because
    /// equal objects always share an id.
    /// </summary>
    [DebuggerDisplay("{PublishSetId}:{PublishSetName}:{PublishSetGuid}")]
    public class PublishSetIdentifier : IPublishSetIdentifier
    {
        /// <summary>
        /// Backing field so the setter can clamp every assigned id.
        /// </summary>
        private int _publishSetId;

        /// <summary>
        /// PublishSetId of the Design Center
        /// </summary>
        public const int DesignCenterId = 0;

        /// <summary>
        /// PublishSetId to represent an unspecified or invalid publish set
        /// </summary>
        public const int UnspecifiedId = -1;

        /// <summary>
        /// Name to represent an unspecified or invalid publish set
        /// </summary>
        public const string InvalidName = @"INVALID";

        /// <summary>
        /// PublishSetGuid for Design Studio powered site rendering.
        /// </summary>
        public static readonly Guid DesignStudioPublishSetGuid = new Guid("B3270F9C-679C-41DB-AA19-885B7086B0D4");

        /// <summary>
        /// PublishSetId for Design Studio powered site rendering.
        /// </summary>
        public static readonly PublishSetIdentifier DesignStudioPublishSetIdentifier = new PublishSetIdentifier(-1, DesignStudioPublishSetGuid, @"DesignStudio");

        // Specialized constructor for creating unspecified singleton
        /// <summary>
        /// Infrastructure: Do not call.
        /// </summary>
        protected PublishSetIdentifier()
        {
            PublishSetGuid = Guid.Empty;
            // The singleton gets id -1, an empty guid and the INVALID name, and is always
            // unresolved.
            PublishSetId = UnspecifiedId;
            PublishSetName = InvalidName;
            Unresolved = true;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="publishSetId"></param>
        /// <param name="publishSetGuid"></param>
        /// <param name="publishSetName"></param>
        public PublishSetIdentifier(int publishSetId, Guid publishSetGuid, string publishSetName)
        {
            PublishSetGuid = publishSetGuid;
            PublishSetId = publishSetId;
            PublishSetName = publishSetName;
            // Only an id of exactly -1 marks the set unresolved; lower values are clamped to -1 by
            // the setter first, so they count as unresolved too.
            Unresolved = (PublishSetId == UnspecifiedId);
        }

        /// <summary>
        /// Clone another publish set identifier.
        /// </summary>
        /// <param name="pubSet"></param>
        public PublishSetIdentifier(IPublishSetIdentifier pubSet)
        {
            // Callers must pass Unspecified instead of null; copying from the interface also lets
            // any implementation be turned into this concrete type.
            if (pubSet == null) throw new ArgumentException(@"pubSet must not be NULL or Empty (use PublishSetIdentifier.Unspecified instead).", nameof(pubSet));
            PublishSetGuid = pubSet.PublishSetGuid;
            PublishSetId = pubSet.PublishSetId;
            PublishSetName = pubSet.PublishSetName;
            Unresolved = (PublishSetId == UnspecifiedId);
        }

        /// <summary>
        /// Whether or not a specific PublishSet was selected at creation time.
        /// Only possible in scenarios where history and/or early publish sets is available.
        /// </summary>
        public virtual bool Unresolved { get; }

        /// <summary>
        /// PublishSetId
        /// </summary>
        public int PublishSetId
        {
            get => _publishSetId;
            private set
            {
                // Any id below -1 is clamped, so -5 is stored as -1 and treated as unspecified.
                if (value < UnspecifiedId) value = UnspecifiedId;
                _publishSetId = value;
            }
        }

        /// <summary>
        /// PublishSetGuid
        /// </summary>
        public Guid PublishSetGuid { get; private set; }

        /// <summary>
        /// PublishSetName
        /// </summary>
        public string PublishSetName { get; private set; }

        /// <summary>
        /// Whether or not the publish set refers to a Design Studio database
        /// </summary>
        /// <returns></returns>
        public bool IsDesignStudioDb()
        {
            // True only for the Design Studio guid, whatever the id or name.
            return PublishSetGuid == DesignStudioPublishSetGuid;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            var other = obj as PublishSetIdentifier;
            return !ReferenceEquals(null, other) && Equals(other);
        }

        public override int GetHashCode()
        {
            // The name is left out of both hash and equality, so two identifiers that differ only
            // by name are equal.
            return PublishSetId.GetHashCode();
        }

        public bool Equals(PublishSetIdentifier other)
        {
            if (ReferenceEquals(null, other)) return false;
            return PublishSetId == other.PublishSetId && PublishSetGuid == other.PublishSetGuid;
        }

        public override string ToString()
        {
            return PublishSetId.ToString();
        }

        public static bool operator ==(PublishSetIdentifier a, PublishSetIdentifier b)
        {
            if (ReferenceEquals(null, a) && ReferenceEquals(null, b)) return true;
            if (ReferenceEquals(null, a) || ReferenceEquals(null, b)) return false;
            return a.Equals(b);
        }

        public static bool operator !=(PublishSetIdentifier a, PublishSetIdentifier b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Returns either 0 (if the PublishSetId is unresolved) or the actual value that PublishSetId holds.
        /// </summary>
        /// <returns>0 or the actual PublishSetId</returns>
        public int GetEarlyPublishSetId()
        {
            var pubSetId = PublishSetId;
            // An unspecified set maps to the Design Center id, so -1 returns 0 and 7 returns 7.
            if (pubSetId == UnspecifiedId) pubSetId = DesignCenterId;
            return pubSetId;
        }

        /// <summary>
        /// Singleton representation of an unspecified or invalid pubset.
        /// </summary>
        public static IPublishSetIdentifier Unspecified { get; } = new PublishSetIdentifier();
    }
}
