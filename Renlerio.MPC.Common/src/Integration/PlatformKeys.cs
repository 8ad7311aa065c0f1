using Renlerio.MPC.Common.Sdk.ConfigModel;
using System;
using System.Collections.Concurrent;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Extension methods for platform keys.
    /// </summary>
    public static class PlatformKeyExtensions
    {
        /// <summary>
        /// Returns a value indicating whether this key <see cref="TPlatform">platform's</see> key type, and if so, returns the strongly-typed key.
        /// </summary>
        /// <typeparam name="TPlatformKey">The type of key to interpret this key as.</typeparam>
        /// <param name="key">The key to test.</param>
        /// <param name="result">Will hold the strongly-typed key if this key is valid, otherwise will be default.</param>
        /// <returns><c>true</c> if this key was the requested strongly-typed key; otherwise <c>false</c>.</returns>
        public static bool TryKeyOf<TPlatformKey>(this PlatformKey key, out TPlatformKey result)
                            where TPlatformKey: PlatformKey {
            result = default;
            if (key is TPlatformKey typedKey) {
                result = typedKey;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Base class for platform keys. A platform key is a serializable quantity that captures enough information to identify a <see cref="PlatformOfRecord">platform</see>'s <see cref="ConfigurationSetItem">configuration</see>.
    /// </summary>
    public abstract class PlatformKey
    {
        /// <summary>
        /// The platform being identified.
        /// </summary>
        public readonly PlatformOfRecord Platform;

        /// <summary>
        /// Initializes a new instance of the PlatformKey class.
        /// </summary>
        /// <param name="platform">Hold the platform being keyed.</param>
        protected PlatformKey(PlatformOfRecord platform) {
            Platform = platform ?? throw new ArgumentNullException(nameof(platform));
        }

        /// <summary>
        /// Serializes this key to a string.
        /// </summary>
        /// <returns>The serialize key with the format: platformId::platformKey.</returns>
        public string Serialize() => Platform.PlatformId + PlatformOfRecord.PlatformIdSeparator + SerializeKey();

        /// <summary>
        /// Serializes this key to string, subclasses should implement this method.
        /// </summary>
        /// <returns>The serialized key.</returns>
        protected abstract string SerializeKey();
    }

    /// <summary>
    /// Base class for platforms of record, handles all platform lifecycle handling.
    /// </summary>
    public abstract class PlatformOfRecord 
    {
        internal const string PlatformIdSeparator = "::";

        public readonly string PlatformName;

        /// <summary>
        /// Unique identifier of this platform.
        /// </summary>
        public readonly string PlatformId;

        /// <summary>
        /// Initializes a new instance of the PlatformOfRecord class.
        /// </summary>
        /// <param name="platformId">The unique identifier.</param>
        /// <param name="platformName">The platform's name.</param>
        protected PlatformOfRecord(string platformId, string platformName) {
            PlatformId = !string.IsNullOrEmpty(platformId) ? platformId : throw new ArgumentException("PlatformOfRecord: An identifier must be specified for the platform.", nameof(platformId));
            PlatformName = !string.IsNullOrEmpty(platformName) ? platformName : throw new ArgumentException("PlatformOfRecord: A name must be specified for the platform.", nameof(platformName));
        }

        /// <summary>
        /// Returns the registered platform with the given id, otherwise registers the platform using the given <paramref name="platformBuilder"/> and returns it.
        /// </summary>
        /// <typeparam name="TPlatform">The type of the platform.</typeparam>
        /// <param name="platformId">The platform's identifier.</param>
        /// <param name="platformBuilder">The builder functoin.</param>
        /// <returns>The already registered platform or the newly built platform otherwise.  Will return null if a platform already exist, but is not of the <see cref="TPlatform">designated type</see>.</returns>
        public static TPlatform GetOrRegisterPlatform<TPlatform>(string platformId, Func<string, TPlatform> platformBuilder)
                                    where TPlatform : PlatformOfRecord {
            // GetOrAdd may call the builder more than once under contention, but only one instance
            // is stored. The 'as' yields null when an existing entry has another type.
            return _platformRegistry.GetOrAdd(platformId, platformBuilder) as TPlatform;
        }

        /// <summary>
        /// Returns the platform with the given identifier.
        /// </summary>
        /// <typeparam name="TPlatform">Ensures the platform is of this type.</typeparam>
        /// <param name="platformId">The platform's identifier.</param>
        /// <returns>The platform.</returns>
        /// <exception cref="InvalidOperationException">if the platform could not be found.</exception>
        public static TPlatform GetPlatform<TPlatform>(string platformId) 
                                    where TPlatform : PlatformOfRecord
        {
            return GetPlatform(platformId) is TPlatform platform ? platform : throw new InvalidOperationException($"{nameof(GetPlatform)}: The platform '{platformId}' is not of the type {typeof(TPlatform)}");
        }

        /// <summary>
        /// Returns the platform with the given identifier.
        /// </summary>
        /// <param name="platformId">The platform's identifier.</param>
        /// <returns>The platform.</returns>
        /// <exception cref="InvalidOperationException">if the platform could not be found.</exception>
        public static PlatformOfRecord GetPlatform(string platformId) {
            return _platformRegistry.TryGetValue(platformId, out var platform) ? platform : throw new InvalidOperationException("GetPlatform: No platform exists with the ID: " + platformId);
        }

        /// <summary>
        /// Returns a valud indicating whether the serialized key's platformId matches this platformId and if so, returns the platform key.
        /// </summary>
        /// <param name="serializedKey">The serialized platform key.</param>
        /// <returns>False if the key is not valid, or true and the platform key otherwise.</returns>
        public (bool result, PlatformKey key) TryPlatformKeyFrom(string serializedKey) {
            if (serializedKey == null) {
                return (false, null);
            }

            // The separator must sit after at least one character; a string with no "::", or one
            // that starts with it, throws instead of returning false.
            var sepIndex = serializedKey.IndexOf(PlatformIdSeparator, StringComparison.InvariantCulture);
            if (sepIndex < 1) {
                throw new Exception("TryPlatformKeyFrom: The given key is malformed: " + serializedKey);
            }

            // The id comparison is ordinal and case-sensitive; a key for another platform is not
            // an error.
            if (serializedKey.Substring(0, sepIndex) != PlatformId) {
                return (false, null);
            }

            var ok = TryPlatformKeyFrom(serializedKey.Substring(sepIndex + PlatformIdSeparator.Length), out var key);
            return (ok, key);
        }

        /// <summary>
        /// Trys to extract a platform key from the given serialized key.
        /// </summary>
        /// <param name="serializedKey">The serialized key.</param>
        /// <param name="key">Will hold the key if successful.</param>
        /// <returns>True if the serialized key could be converted, otherwise false.</returns>
        protected abstract bool TryPlatformKeyFrom(string serializedKey, out PlatformKey key);

        /// <summary>
        /// Process-wide registry shared by all platforms; entries are never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<String, PlatformOfRecord> _platformRegistry = 
                                                new ConcurrentDictionary<string, PlatformOfRecord>();
    }
}
