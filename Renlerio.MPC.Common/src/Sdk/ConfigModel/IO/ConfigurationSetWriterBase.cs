using System;

using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.IO
{
    /// <summary>
    /// The base class for writers of Configuration Sets.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public abstract class ConfigurationSetWriterBase : IDisposable
    {
        /// <summary>
        /// Flags are stored as an int so they can be passed by ref to BitOp.IsSet.
        /// </summary>
        private int _flags;

        protected ConfigurationSetWriterBase()
        {
        }

        /// <summary>
        /// The set and flags are stored as given, without null checks.
        /// </summary>
        protected ConfigurationSetWriterBase(IConfigurationSet configurationSet, WriteConfigurationFlags flags)
        {
            ConfigurationSet = configurationSet;
            _flags = (int)flags;
        }

        /// <summary>
        /// Specifies the flags to use during output.
        /// </summary>
        public virtual WriteConfigurationFlags Flags
        {
            get { return (WriteConfigurationFlags)_flags; }
            protected set { _flags = (int) value; }
        }

        /// <summary>
        /// Called by derived classes to test flags quickly.
        /// </summary>
        protected bool IsFlagSet(WriteConfigurationFlags flags)
        {
            // Reads the stored field directly, so it bypasses any override of Flags, such as the
            // one in the Invalid writer.
            return BitOp.IsSet(ref _flags, (int)flags);
        }

        /// <summary>
        /// Specifies the ConfigurationSet.
        /// </summary>
        public IConfigurationSet ConfigurationSet { get; set; }

        /// <summary>
        /// The Configuration Spec (Version)
        /// </summary>
        /// <value>
        /// The spec.
        /// </value>
        public abstract ConfigurationSpec Spec { get; }

        /// <summary>
        /// Gets the invalid writer.
        /// </summary>
        /// <value>
        /// The invalid.
        /// </value>
        public static ConfigurationSetWriterBase Invalid { get; } = new ConfigurationSetWriterInvalid();

        /// <summary>
        /// Writes the this instance.
        /// </summary>
        public abstract string Write();

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
    /// <summary>
    /// A single shared instance is returned for invalid input; its Spec is None, its Flags are
    /// always None, and Write returns null.
    /// </summary>
    public sealed class ConfigurationSetWriterInvalid : ConfigurationSetWriterBase
    {
        internal ConfigurationSetWriterInvalid()
        { }

        /// <summary>
        /// The Configuration Spec (Version)
        /// </summary>
        /// <value>
        /// The spec.
        /// </value>
        public override ConfigurationSpec Spec => ConfigurationSpec.None;
        /// <inheritdoc />
        /// <summary>
        /// Specifies the flags to use during output.
        /// </summary>
        public override WriteConfigurationFlags Flags => WriteConfigurationFlags.None;

        /// <summary>
        /// Gets the configuration written to a string.
        /// </summary>
        /// <returns></returns>
        public override string Write() => null;
    }
}
