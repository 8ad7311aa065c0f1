using System;
using System.IO;
using Renlerio.Common.Configurator;

namespace Renlerio.Common.Utility
{
    public static class LegacyConfigurationUtil
    {
        public const string ExternalConfigurationPrefix = "EXTERNAL: ";

        /// <summary>
        /// This function handles all cases where the data is either
        ///     - not compressed XML
        ///     - externalized via name prefixing
        ///     - base64 + gzip compressed
        ///     - plain gzip compressed (obsolete)
        /// </summary>
        /// <param name="rawConfig">Raw data, likely read from the database.</param>
        /// <returns>The uncompressed, unexternalized XML string of the configuration.</returns>
        public static string GetActualConfigurationXml(string rawConfig)
        {
            bool isCompressed;
            return GetActualConfigurationXml(rawConfig, out isCompressed);
        }

        /// <summary>
        /// This function handles all cases where the data is either
        ///     - not compressed XML
        ///     - externalized via name prefixing
        ///     - base64 + gzip compressed
        ///     - plain gzip compressed (obsolete)
        /// </summary>
        /// <param name="rawConfig">Raw data, likely read from the database.</param>
        /// <param name="isCompressed">Indicates if the configuration XML contained in rawConfig is (still) compressed.</param>
        /// <returns>The uncompressed, unexternalized XML string of the configuration.</returns>
        public static string GetActualConfigurationXml(string rawConfig, out bool isCompressed)
        {
            string contents = rawConfig;
            isCompressed = false;
            if (!string.IsNullOrEmpty(rawConfig))
            {
                // Paths are detected by an exact, case-sensitive prefix that includes the trailing
                // space.
                if (rawConfig.StartsWith(ExternalConfigurationPrefix))
                {
                    // The string is the physical path of the configuration file for the external ruleset.
                    string path = rawConfig.Substring(ExternalConfigurationPrefix.Length);
                    if (File.Exists(path))
                    {
                        using (StreamReader sr = new StreamReader(path))
                            contents = sr.ReadToEnd();
                    }
                    else
                    {
                        // Notify that the external file does not exist.
                        Log.Write(string.Format("The configuration file \"{0}\" could not be found.", path));
                        // A missing external file gives null rather than the prefixed string, so
                        // callers must allow for null.
                        contents = null;
                    }
                }
                else if (rawConfig[0] != '<')
                {
                    // The flag is set even when decompression fails and the raw input is passed
                    // back.
                    isCompressed = true;
                    contents = decompressConfiguration(rawConfig);
                }
            }

            return contents;
        }

        /// <summary>
        /// This function handles all cases where the data is simply compressed.
        /// </summary>
        /// <param name="sourceConfigXml">Raw data, likely read from the database.</param>
        /// <param name="compress">true to compress the target XML; false otherwise.</param>
        /// <returns>The compressed content if any compression was required; otherwise the raw config.</returns>
        public static string GetConfigurationXmlToSaveEx(string sourceConfigXml, bool compress)
        {
            ConfigurationData data;
            return GetConfigurationXmlToSaveEx(sourceConfigXml, compress, out data);
        }

        /// <summary>
        /// This function handles all cases where the data is simply compressed.
        /// </summary>
        /// <param name="sourceConfigXml">Raw data, likely read from the database.</param>
        /// <param name="compress">true to compress the target XML; false otherwise.</param>
        /// <param name="data">A <see cref="ConfigurationData"/> instance representing most-recent configuration instance.</param>
        /// <returns>The compressed content if any compression was required; otherwise the raw config.</returns>
        public static string GetConfigurationXmlToSaveEx(string sourceConfigXml, bool compress, out ConfigurationData data)
        {
            if (string.IsNullOrEmpty(sourceConfigXml))
            {
                data = null;
                return null;
            }
            string contents = sourceConfigXml;
            if (compress)
            {
                CompressionUtil.CompressToBase64(sourceConfigXml, out contents);
                // The first size is that of the compressed text; the uncompressed path below
                // records 0 for it.
                data = new ConfigurationData(contents.Length, sourceConfigXml.Length, sourceConfigXml);
            }
            else
                data = new ConfigurationData(0, sourceConfigXml.Length, sourceConfigXml);

            return contents;
        }

        private static string decompressConfiguration(string configuration)
        {
            string xml;

            // The base64 format is tried first, and the older format only when that one fails.
            if (CompressionUtil.DecompressFromBase64(configuration, out xml))
                return xml;

            try
            {
                xml = CompressionUtil.Decompress_Deprecated(configuration);
                // The older result is accepted only if it looks like XML; otherwise the input is
                // returned unchanged.
                return (!string.IsNullOrEmpty(xml) && xml[0] == '<') ? xml : configuration;
            }
            catch (Exception exc)
            {
                Log.WriteException(exc, "Unable to decompress the configuration XML");
                return configuration;
            }
        }
    }
}
