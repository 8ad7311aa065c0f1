/*
 * Defines the writing side: an abstract writer holding a configuration and write flags, an Invalid
 * writer whose Write returns null, and a factory that picks a writer by ConfigurationSpec. A null
 * configuration or the None spec leads to the Invalid writer, so Write yields null instead of
 * throwing. XmlV1 and Auto both produce ConfigurationWriterXmlV1, and any other spec value throws.
 * Subclasses read the flags through IsFlagSet.
 */
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.IO
{
    #region Base Class

    public abstract class ConfigurationWriterBase : System.IDisposable
    {
        /// <summary>
        /// Kept as int so IsFlagSet can test it with the integer IsSet helper.
        /// </summary>
        private int _flags;

        #region Constructors

        protected ConfigurationWriterBase()
        {
        }

        protected ConfigurationWriterBase(IConfiguration configuration, WriteConfigurationFlags flags)
        {
            Configuration = configuration;
            _flags = (int)flags;
        }

        #endregion Constructors

        #region Public Interface

        public IConfiguration Configuration { get; set; }

        public abstract ConfigurationSpec Spec { get; }

        /// <summary>
        /// Virtual so a subclass can report fixed flags; only subclasses may change the stored
        /// value.
        /// </summary>
        public virtual WriteConfigurationFlags Flags {
            get { return (WriteConfigurationFlags)_flags; }
            protected set { _flags = (int)value; }
        }

        public abstract string Write();

        #endregion Public Interface

        #region Protected Interface

        /// <summary>
        /// Tests the stored field directly, so an override of the Flags property does not change
        /// its result.
        /// </summary>
        protected bool IsFlagSet(WriteConfigurationFlags flags) => _flags.IsSet((int)flags);

        #endregion Protected Interface

        #region Invalid

        /// <summary>
        /// Shared writer handed out by the factory when there is nothing valid to write.
        /// </summary>
        static public ConfigurationWriterBase Invalid {
            get;
        } = new ConfigurationWriterInvalid();

        #endregion Invalid

        #region IDisposable Support

        public virtual void Dispose()
        {
        }

        #endregion IDisposable Support
    }

    #endregion Base Class

    #region Invalid

    public sealed class ConfigurationWriterInvalid : ConfigurationWriterBase
    {
        #region Constructors

        internal ConfigurationWriterInvalid()
        {
        }

        #endregion Constructors

        #region Public Interface

        public override ConfigurationSpec Spec => ConfigurationSpec.None;

        /// <summary>
        /// Reports no flags, matching a Write that produces nothing.
        /// </summary>
        public override WriteConfigurationFlags Flags => WriteConfigurationFlags.None;

        public override string Write() => null;

        #endregion Public Interface
    }

    #endregion Invalid

    #region Factory

    public sealed class ConfigurationWriterFactory
    {
        #region Public Interface

        /// <summary>
        /// Get the most recent writer
        /// </summary>
        public static ConfigurationWriterBase GetWriter(IConfiguration configuration, WriteConfigurationFlags flags = WriteConfigurationFlags.None)
        {
            if (configuration == null)
                return ConfigurationWriterBase.Invalid;

            var spec = configuration.Spec;
            // A configuration with no spec is treated as Auto, which the switch below maps to the
            // XmlV1 writer.
            if (spec == ConfigurationSpec.None)
                spec = ConfigurationSpec.Auto;

            return GetWriter(configuration, spec, flags);
        }

        public static ConfigurationWriterBase GetWriter(IConfiguration configuration, ConfigurationSpec spec, WriteConfigurationFlags flags = WriteConfigurationFlags.None)
        {
            if (configuration == null)
                return ConfigurationWriterBase.Invalid;
#pragma warning disable CS0618 // Type or member is obsolete
            switch (spec) {
                case ConfigurationSpec.XmlV1:
                    return new ConfigurationWriterXmlV1(configuration, flags);

                case ConfigurationSpec.Auto:
                    return new ConfigurationWriterXmlV1(configuration, flags);

                case ConfigurationSpec.None:
                    return ConfigurationWriterBase.Invalid;

                default:
                    // Any value other than XmlV1, Auto and None, such as an undefined integer cast
                    // to the enum, throws.
                    throw new System.ArgumentOutOfRangeException(nameof(spec), spec, null);
            }
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Write the configuration data with the most recent writer
        /// </summary>
        public static string Write(IConfiguration configuration, WriteConfigurationFlags flags = WriteConfigurationFlags.None)
        {
            // A null configuration gives the Invalid writer and therefore a null result.
            ConfigurationWriterBase writer = GetWriter(configuration, flags);
            return writer.Write();
        }

        public static string Write(IConfiguration configuration, ConfigurationSpec spec, WriteConfigurationFlags flags = WriteConfigurationFlags.None)
        {
            ConfigurationWriterBase writer = GetWriter(configuration, spec, flags);
            return writer.Write();
        }

        #endregion Public Interface
    }

    #endregion Factory
}
