/*
 * Extension helpers that turn text into a Guid without letting parse failures escape, and that
 * test a Guid against Guid.Empty.
 */
using System;

namespace Renlerio.Common.Utility {
    [System.Diagnostics.DebuggerStepThrough]
    public static class GuidExt {
        /// <summary>
        /// Null or empty text returns defaultValue at once; any exception the Guid constructor
        /// throws on malformed text is caught and also yields defaultValue.
        /// </summary>
        public static Guid GetGuid(this string guid, Guid defaultValue = default(Guid)) {
            try {
                return string.IsNullOrEmpty(guid) ? defaultValue : new Guid(guid);
            } catch (Exception) {
                return defaultValue;
            }
        }

        /// <summary>
        /// Unlike GetGuid, null text reaches the constructor, and its exception is caught the same
        /// way, leaving result as Guid.Empty.
        /// </summary>
        public static bool TryParse(string s, out Guid result) {
            bool success = true;
            try {
                result = new Guid(s);
            } catch (Exception) {
                success = false;
                result = Guid.Empty;
            }
            return success;
        }

        /// <summary> The GUID the text holds, or Guid.Empty when it holds none. </summary>
        public static Guid ParseSafe(string s) {
            return GetGuid(s, Guid.Empty);
        }

        public static bool IsEmpty(this Guid guid) {
            return guid.CompareTo(Guid.Empty) == 0;
        }
    }
}
