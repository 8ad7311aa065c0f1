using System;
using System.Configuration;
using System.Xml.Serialization;

namespace Renlerio.Common.Configuration
{
	#region MetadataSettings

	/// <summary>
	/// Accessor for common static configuration of metadata settings.
	/// </summary>
	/// <example>string metadataVersion = MetadataSettings.Version;</example>
	public sealed class MetadataSettings
	{
		/// <summary>
		/// This class cannot be instantiated.
		/// </summary>
		private MetadataSettings()
		{			
		}

		/// <summary>
		/// Gets the version of the metadata file.
		/// </summary>
		/// <value>The version of the metadata file.</value>
		/// <remarks>This is a helper accessor at the top-level settings class.
		/// Using the class-within-a-class paradigm to initially wipe out the legacy API.</remarks>
		public static String Version { get { return MetadataSettingsImpl.Instance.Version; } }

		/// <summary>
		/// Implements section handling for deserializing configuration section using <see cref="MetadataSettingsImpl"/>.
		/// </summary>
		private sealed class Handler : ConfigSectionHandlerBase
		{
			/// <summary>
			/// The type to be deserialized.
			/// </summary>
			/// <value>The type to be deserialized.</value>
			/// <remarks>Override this method to specify a different type to be deserialized.</remarks>
			protected override Type DeserializedType { get { return typeof(MetadataSettingsImpl); } }
		}

		/// <summary>
		/// Defines common metadata settings.
		/// </summary>
		[XmlRoot("metadata")]
		public sealed class MetadataSettingsImpl
		{
			/// <summary>
			/// Gets the singleton instance.
			/// </summary>
			/// <value>The singleton instance.</value>
			internal static MetadataSettingsImpl Instance { get { return ImplProvider.Instance ?? new MetadataSettingsImpl(); } }

			/// <summary>
			/// Initializes a new instance with default settings.
			/// </summary>
			public MetadataSettingsImpl()
			{
			}

			/// <summary>
			/// There is no default; without configuration, Version is null.
			/// </summary>
			private String _version;

			/// <summary>
			/// Gets or sets the version.
			/// </summary>
			/// <value>The version.</value>
			[XmlElement("version")]
			public String Version
			{
				// Returns null when the section or the element is missing.
				get { return _version; }
				set { _version = value; }
			}

			/// <summary>
			/// Provides the singleton instance.
			/// </summary>
			/// <remarks>Using two-step approach for thread-safe singleton initialization.  When
			/// using XML serialization to instantiate a <see cref="MetadataSettingsImpl"/> type, we
			/// need to store the created instance.  This allows the type to be accessed by <see cref="Instance"/>
			/// for later retrieval of settings.</remarks>
			private class ImplProvider
			{
				/// <summary>
				/// The instance created from deserializing configuration from <see cref="MetadataSettings.Handler"/>.
				/// </summary>
				internal static readonly MetadataSettingsImpl Instance = ConfigurationManager.GetSection("Renlerio/metadata") as MetadataSettingsImpl;
			}
		}
	}

	#endregion MetadataSettings
}
