/*
 * Supplies extension data as an XML string through one abstract Data method, in two forms: raw
 * XML, which is checked for well-formedness before it is returned, and a plain value, which is
 * XML-encoded. The value form returns null when nothing is set. The raw form throws
 * ArgumentException when its XML will not parse.
 */
using System;
using System.IO;
using System.Xml;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.MPC.Common.Integration
{
    public abstract class ConfigExtensionDataBase
    {
        protected internal abstract string Data();
    }

    public sealed class ConfigExtensionDataRawXml : ConfigExtensionDataBase
    {
        public string Xml { get; set; }

        /// <summary>
        /// Reads the whole string as a fragment, so several top-level elements or bare text still
        /// pass. Any reader failure is rethrown as an ArgumentException that carries the original
        /// as its inner exception.
        /// </summary>
        private static void validateXml(string xml)
        {
            try
            {
                var settings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment };
                using (var reader = XmlReader.Create(new StringReader(xml), settings))
                {
                    while (reader.Read()) ;
                }
            }
            catch (Exception fail)
            {
                throw new ArgumentException("Unable to process ExtensionData XML; invalid XML.", fail);
            }
        }

        protected internal override string Data()
        {
            string integratorExtensionData = Xml;
            // Null or empty XML skips validation and is returned as given.
            if (!string.IsNullOrEmpty(integratorExtensionData))
                validateXml(integratorExtensionData);

            return integratorExtensionData;
        }
    }

    public sealed class ConfigExtensionDataValue : ConfigExtensionDataBase
    {
        public string Value { get; set; }

        protected internal override string Data()
        {
            // Null and empty both map to null, so callers see a single "no data" value.
            return string.IsNullOrEmpty(Value) ? null : XmlCommon.XmlEncode(Value);
        }
    }
}
