/*
 * Defines the reading side of the configuration model: an abstract reader around an XmlReader, a
 * shared reader that yields no configuration, and a factory that chooses between them. The factory
 * returns the Invalid reader for blank text or a null XmlReader, and a ConfigurationReaderXmlV1
 * otherwise. As a result, Read returns null rather than throwing for missing input. A reader built
 * from a string creates and disposes its own XmlReader, while one handed an XmlReader leaves
 * disposal to the caller.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.IO
{
    #region Base Class 

    public abstract class ConfigurationReaderBase : System.IDisposable
    {
        /// <summary>
        /// True only when the string constructor created BaseReader; Dispose relies on it to avoid
        /// disposing a reader the caller owns.
        /// </summary>
        private bool _isOwnReader = false;

        #region Constructors

        protected ConfigurationReaderBase()
        {
            BaseReader = null;
        }

        protected ConfigurationReaderBase(string configurationData)
        {
            // Null, empty or whitespace-only text leaves BaseReader null and the reader not owned.
            if (!string.IsNullOrWhiteSpace(configurationData)) {
                // Comments and whitespace-only nodes are skipped, and the input must form a whole
                // XML document rather than a fragment.
                BaseReader = XmlReader.Create(new StringReader(configurationData), new XmlReaderSettings() {
                    ConformanceLevel = ConformanceLevel.Document,
                    IgnoreComments = true,
                    IgnoreWhitespace = true
                });

                _isOwnReader = true;
            }
        }

        protected ConfigurationReaderBase(XmlReader reader)
        {
            BaseReader = reader;
        }

        #endregion Constructors

        #region Public Interface

        /// <summary>
        /// Return the specification the instance implements.
        /// </summary>
        public abstract ConfigurationSpec Spec { get; }

        /// <summary>
        /// Return the configuration model or null on error (e.g. null data).
        /// </summary>
        public abstract Configuration ReadConfig(ReadConfigurationFlags flags = ReadConfigurationFlags.None);

        #endregion Public Interface

        #region Protected Interface

        /// <summary>
        /// Return the XmlReader that was created with the constructor or passed in, or null.
        /// </summary>
        protected XmlReader BaseReader { get; private set; }

        #endregion Protected Interface

        #region Invalid

        /// <summary>
        /// A single shared instance; with no reader and no ownership, disposing it changes nothing.
        /// </summary>
        static public ConfigurationReaderBase Invalid { get; } = new ConfigurationReaderInvalid();

        #endregion Invalid

        #region IDisposable Support

        /// 
        /// Disposes the BaseReader if it was created in the constructor.
        /// Sets the BaseReader to null.
        /// 
        public virtual void Dispose()
        {
            // Clearing the flag and nulling BaseReader makes a second Dispose call do nothing.
            if (_isOwnReader)
                BaseReader.Dispose();
            _isOwnReader = false;
            BaseReader = null;
        }
        #endregion IDisposable Support
    }
    #endregion Base Class 

    #region Invalid

    public sealed class ConfigurationReaderInvalid : ConfigurationReaderBase
    {
        #region Constructors

        internal ConfigurationReaderInvalid()
        {
        }

        #endregion Constructors

        #region Public Interface

        public override ConfigurationSpec Spec => ConfigurationSpec.None;

        public override Configuration ReadConfig(ReadConfigurationFlags flags = ReadConfigurationFlags.None) => null;

        #endregion Public Interface
    }

    #endregion Invalid

    #region Factory

    public sealed class ConfigurationReaderFactory
    {
        #region Public Interface

        public static ConfigurationReaderBase GetReader(string configurationData, bool validate = false)
        {
            // Blank text yields the Invalid reader, whose ReadConfig returns null.
            if (string.IsNullOrWhiteSpace(configurationData))
                return ConfigurationReaderBase.Invalid;
            return new ConfigurationReaderXmlV1(configurationData, validate);
        }

        public static ConfigurationReaderBase GetReader(XmlReader reader)
        {
            if (reader == null)
                return ConfigurationReaderBase.Invalid;
            return new ConfigurationReaderXmlV1(reader);
        }

        /// <summary>
        /// Read from the architecture's most recent XML schema.
        /// </summary>
        public static Configuration Read(string configurationData, bool validate = false, ReadConfigurationFlags flags = ReadConfigurationFlags.None)
        {
            // Combines reader selection and reading, so blank input comes back as null through the
            // Invalid reader.
            ConfigurationReaderBase reader = GetReader(configurationData, validate);
            return reader.ReadConfig(flags);
        }

        public static bool IsValid(string configurationData, out List<string> validationWarnings)
        {
            // The check is done entirely by the static IsValid of the XmlV1 reader.
            return ConfigurationReaderXmlV1.IsValid(configurationData, out validationWarnings);
        }
        #endregion Public Interface
    }

    #endregion Factory
}
