using System;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Key for unique state originating from a specific web configurator session, and user config identified by supplied config id.
    /// </summary>
    public class UserConfigStateKey : IEquatable<UserConfigStateKey>
    {
        /// <summary>
        /// Value to represent the config (host) form key
        /// </summary>
        public const Int32 HostConfigId = -1;

        /// <summary>
        /// Create the key given the supplied parameters
        /// </summary>
        /// <param name="hostEntityId">Value of host entity id</param>
        /// <param name="hostEntityType">Value of host entity type</param>
        /// <param name="configId">Value of user config, or null if key is for all user configs</param>
        private UserConfigStateKey(
            String hostEntityId,
            String hostEntityType,
            Int32? configId
        )
        {
            // No value is checked here. Empty or null ids still create a key, and IsValid is what
            // reports them.
            HostEntityId = hostEntityId;
            HostEntityType = hostEntityType;
            ConfigId = configId;
        }

        /// <summary>
        /// Create the key for a specific user config
        /// </summary>
        /// <param name="hostEntityId">Value of host entity id</param>
        /// <param name="hostEntityType">Value of host entity type</param>
        /// <param name="configId">Id of user config, or null for a config key of all user configs</param>
        /// <returns>Key</returns>
        public static UserConfigStateKey Create(
            String hostEntityId,
            String hostEntityType,
            Int32? configId
        ) => new UserConfigStateKey(hostEntityId, hostEntityType, configId);

        /// <summary>
        /// Create the key for a specific user config
        /// </summary>
        /// <param name="context">Context from which to retrieve entity id and type</param>
        /// <param name="configId">Id of user config, or null for a config key of all user configs</param>
        /// <returns>Key</returns>
        public static UserConfigStateKey Create(
            WebConfiguratorContext context,
            Int32? configId
        ) => new UserConfigStateKey(
            context.HostHeaderId,
            context.HostHeaderType,
            configId
        );

        /// <summary>
        /// Create the key for a specific user config
        /// </summary>
        /// <param name="context">Context from which to retrieve entity id and type</param>
        /// <param name="configId">User config id</param>
        /// <returns>Key</returns>
        public static UserConfigStateKey ConfigKey(
            WebConfiguratorContext context,
            Int32 configId
        ) => new UserConfigStateKey(
            context.HostHeaderId,
            context.HostHeaderType,
            configId
        );

        /// <summary>
        /// Create the key for a specific user config.
        /// </summary>
        /// <param name="hostEntityId">Value of host entity id</param>
        /// <param name="hostEntityType">Value of host entity type</param>
        /// <param name="configId">Value of user config</param>
        /// <returns>Key</returns>
        public static UserConfigStateKey ConfigKey(
            String hostEntityId,
            String hostEntityType,
            Int32 configId
        ) => new UserConfigStateKey(
            hostEntityId,
            hostEntityType,
            configId
        );
        /// <summary>
        /// Create the key for the host form
        /// </summary>
        /// <param name="context">Context from which to retrieve entity id and type</param>
        /// <returns>Key</returns>
        public static UserConfigStateKey HostKey(
            WebConfiguratorContext context
        ) => new UserConfigStateKey(
            context.HostHeaderId,
            context.HostHeaderType,
            HostConfigId
        );

        /// <summary>
        /// Create the key for the host form
        /// </summary>
        /// <param name="hostEntityId">Value of host entity id</param>
        /// <param name="hostEntityType">Value of host entity type</param>
        /// <returns>Key</returns>
        public static UserConfigStateKey HostKey(
            String hostEntityId,
            String hostEntityType
        ) => new UserConfigStateKey(
            hostEntityId,
            hostEntityType,
            HostConfigId
        );

        /// <summary>
        /// Create key for all user configs with matching host entity id/host entity type
        /// </summary>
        /// <param name="context">Context from which to retrieve entity id and type</param>
        /// <returns>Key</returns>
        public static UserConfigStateKey AllKey(
            WebConfiguratorContext context
        ) => new UserConfigStateKey(
            context.HostHeaderId,
            context.HostHeaderType,
            default(Int32?)
        );

        /// <summary>
        /// Create key for all user configs with matching host entity id/host entity type
        /// </summary>
        /// <param name="hostEntityId">Value of host entity id</param>
        /// <param name="hostEntityType">Value of host entity type</param>
        /// <returns>Key</returns>
        public static UserConfigStateKey AllKey(
            String hostEntityId,
            String hostEntityType
        ) => new UserConfigStateKey(hostEntityId, hostEntityType, default(Int32?));

        /// <summary>
        /// Value of host entity id
        /// </summary>
        public String HostEntityId { get; }
        
        /// <summary>
        /// Value of host entity type
        /// </summary>
        public String HostEntityType { get; }
        
        /// <summary>
        /// Id of user config, or null if key is for all configs
        /// </summary>
        public Int32? ConfigId { get; }
        
        /// <summary>
        /// Whether or not this key is for the host form
        /// </summary>
        public Boolean IsHostKey => this.ConfigId == HostConfigId;

        /// <summary>
        /// Whether or not this key is for a specific config
        /// </summary>
        public Boolean IsConfigKey => this.ConfigId.HasValue;

        /// <summary>
        /// Whether or not this key is for all configs
        /// </summary>
        public Boolean IsAllKey => !this.ConfigId.HasValue;

        /// <summary>
        /// Whether or not this instance represents a valid key (i.e. has all critical params set).
        /// </summary>
        /// <returns>Value of condition</returns>
        public Boolean IsValid => !String.IsNullOrEmpty(this.HostEntityId) &&
                                  !String.IsNullOrEmpty(this.HostEntityType);
        
        /// <inheritdoc />
        public override Int32 GetHashCode()
        {
            // ConfigId is left out of the hash on purpose. An all-configs key equals every key for
            // the same host record, so those keys must hash the same. For example, ConfigKey("7",
            // "Q", 3) and AllKey("7", "Q") are equal even though their ConfigIds are 3 and null.
            var hashcode = 0;
            // A null id or type adds nothing, so a key with both null hashes to 0.
            if (this.HostEntityId != null)
                hashcode = (hashcode * 397) ^ this.HostEntityId.GetHashCode();
            if (this.HostEntityType != null)
                hashcode = (hashcode * 397) ^ this.HostEntityType.GetHashCode();
            
            return hashcode;
        }

        /// <inheritdoc />
        public override Boolean Equals(Object obj)
        {
            // A non-key object becomes null through the cast, and a non-null key is never equal to
            // null.
            return this.Equals(obj as UserConfigStateKey);
        }

        /// <inheritdoc />
        public Boolean Equals(UserConfigStateKey other)
        {
            // This calls the static two-key overload, which is more specific than
            // Object.Equals(Object, Object).
            return UserConfigStateKey.Equals(this, other);
        }

        /// <summary>
        /// Determine if x is equal to y.
        /// </summary>
        /// <param name="x">The first instance to compare.</param>
        /// <param name="y">The second instance to compare.</param>
        /// <returns>Value indicating if keys are equal</returns>
        public static Boolean Equals(UserConfigStateKey x, UserConfigStateKey y)
        {
            // These null checks go through operator ==, which tests nulls with ReferenceEquals
            // before calling Equals. The check therefore never loops back into this method.
            if (x == null && y == null)
            {
                return true;
            }
            
            if (x == null || y == null)
            {
                return false;
            }

            // String.Equals(String, String) is ordinal and case-sensitive, so ids differing only
            // in case give different keys. Two nulls compare equal.
            var entityIdEquals = String.Equals(x.HostEntityId, y.HostEntityId) &&
                                 String.Equals(x.HostEntityType, y.HostEntityType);

            // A null ConfigId on either side ignores the other ConfigId. This makes the relation
            // non-transitive: keys for configs 3 and 5 each equal the all-key for their host, but
            // not each other.
            if (x.IsAllKey || y.IsAllKey)
            {
                return entityIdEquals;
            }

            return entityIdEquals && x.ConfigId == y.ConfigId;
        }

        /// <summary>
        /// Equality operator
        /// </summary>
        /// <param name="x">First instance to compare</param>
        /// <param name="y">Second instance to compare</param>
        /// <returns>Value indicating if instances are equal</returns>
        public static Boolean operator ==(UserConfigStateKey x, UserConfigStateKey y)
        {
            // ReferenceEquals is used instead of == here, because == on this type would call this
            // operator again.
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
            {
                return true;
            }
            
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }

            // Both sides are non-null here, so this always reaches the static Equals with real
            // keys.
            return x.Equals(y);
        }
        
        /// <summary>
        /// Inequality operator
        /// </summary>
        /// <param name="x">First instance to compare</param>
        /// <param name="y">Second instance to compare</param>
        /// <returns>Value indicating if instances are inequal</returns>
        public static Boolean operator !=(UserConfigStateKey x, UserConfigStateKey y)
        {
            return !(x == y);
        }

        /// <inheritdoc />
        public override String ToString()
        {
            // A null ConfigId (an all-configs key) prints as nothing after "ConfigId=", because C#
            // concatenates null as an empty string.
            return nameof(HostEntityId) + "=" + HostEntityId + ", " +
                   nameof(HostEntityType) + "=" + HostEntityType + ", " +
                   nameof(ConfigId) + "=" + ConfigId;
        }
    }
}
