using System;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.IO
{
    /// <summary>
    /// Picks a writer by specification; XmlV1 is the only concrete writer, and Auto maps to it.
    /// </summary>
    public sealed class ConfigurationSetWriterFactory
    {
        /// <summary>
        /// Gets the ConfigurationSet Writer
        /// for writing.
        /// </summary>
        /// <param name="configurationSet">The configuration set.</param>
        /// <param name="flags">The write config flags.</param>
        /// <returns></returns>
        public static ConfigurationSetWriterBase GetWriter(IConfigurationSet configurationSet, WriteConfigurationFlags flags = WriteConfigurationFlags.None)
        {
            // A null set gives the shared Invalid writer, whose Write returns null rather than
            // throwing.
            if (configurationSet == null) return ConfigurationSetWriterBase.Invalid;
            var spec = configurationSet.Spec;
            // A set with no stated specification is written as Auto rather than being rejected.
            if (spec == ConfigurationSpec.None) spec = ConfigurationSpec.Auto;
            return GetWriter(configurationSet, spec, flags);
        }
        /// <summary>
        /// Gets the Configuration Set writer for writing.
        /// </summary>
        /// <param name="configurationSet">The configuration set.</param>
        /// <param name="spec">The configuration set specification (version).</param>
        /// <param name="flags">The write config flags.</param>
        /// <returns></returns>
        public static ConfigurationSetWriterBase GetWriter(IConfigurationSet configurationSet, ConfigurationSpec spec, WriteConfigurationFlags flags = WriteConfigurationFlags.None)
        {
            if (configurationSet == null) return ConfigurationSetWriterBase.Invalid;
            // An explicit None gives the Invalid writer, while an unrecognised specification value
            // throws.
            switch (spec)
            {
                case ConfigurationSpec.XmlV1:
                    return new ConfigurationSetWriterXmlV1(configurationSet, flags);
                case ConfigurationSpec.Auto:
                    return new ConfigurationSetWriterXmlV1(configurationSet, flags);
                case ConfigurationSpec.None:
                    return ConfigurationSetWriterBase.Invalid;
                default:
                    throw new ArgumentOutOfRangeException(nameof(spec), spec, null);
            }
        }

        /// <summary>
        /// Writes the configuration to a string (XML document).
        /// </summary>
        /// <param name="configurationSet">The configuration set.</param>
        /// <param name="flags">The write config flags.</param>
        /// <returns></returns>
        public static string Write(IConfigurationSet configurationSet, WriteConfigurationFlags flags = WriteConfigurationFlags.None)
        {
            // Returns null when the set is null, because the Invalid writer's Write returns null.
            var writer = GetWriter(configurationSet, flags);
            return writer.Write();
        }
        
        /// <summary>
        /// Writes the Configuration Set to a string (XML document).
        /// </summary>
        /// <param name="configurationSet">The configuration set.</param>
        /// <param name="spec">The configuration set specification (version).</param>
        /// <param name="flags">The write config flags.</param>
        /// <returns></returns>
        public static string Write(IConfigurationSet configurationSet, ConfigurationSpec spec, WriteConfigurationFlags flags = WriteConfigurationFlags.None)
        {
            // Can throw ArgumentOutOfRangeException for an unrecognised specification value.
            var writer = GetWriter(configurationSet, spec, flags);
            return writer.Write();
        }
    }
}
