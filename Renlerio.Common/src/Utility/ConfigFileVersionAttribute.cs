/*
 * Assembly-level attribute, allowed at most once per assembly, that carries two strings: a config
 * file version and a metadata settings type name. Both can be read back through get-only
 * properties.
 */
using System;

namespace Renlerio.Common.Utility {
    /// <summary>
    /// Sets the Version of the Config File
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class ConfigFileVersionAttribute : Attribute {

        private readonly string _version;
        private readonly string _metadataSettingsType;

        /// <summary>
        /// Stores both arguments exactly as given, with no check for null, empty or format.
        /// </summary>
        public ConfigFileVersionAttribute(string version, string metadataSettingsType) {
            _version = version;
            _metadataSettingsType = metadataSettingsType;
        }

        public string Version {
            get { return _version; }
        }

        public string MetadataSettingsType {
            get { return _metadataSettingsType; }
        }

    }

}
