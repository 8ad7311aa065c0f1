using System;
using System.Configuration;
using System.IO;
using System.Xml.Serialization;

namespace Renlerio.Common.Configuration
{
	#region SharedSettings

	/// <summary>
	/// Accessor for common configuration of shared settings.
	/// </summary>
	public sealed class SharedSettings
	{
		/// <summary>
		/// This class cannot be instantiated.
		/// </summary>
		private SharedSettings()
		{			
		}

		/// <summary>
		/// Gets the log target type.
		/// </summary>
		/// <value>The log target type.</value>
		/// <remarks>This is a helper accessor at the top-level settings class.
		/// Using the class-within-a-class paradigm to initially wipe out the legacy API.</remarks>
		public static LogTargetType LogTarget { get { return SharedSettingsImpl.Instance.LogTarget; } }

		/// <summary>
		/// Gets the location to store log file information.
		/// </summary>
		/// <value>The log file path.</value>
		/// <remarks>This is a helper accessor at the top-level settings class.
		/// Using the class-within-a-class paradigm to initially wipe out the legacy API.</remarks>
		public static String LogPath { get { return SharedSettingsImpl.Instance.LogPath; } }

		/// <summary>
		/// Gets the log file database connection string.
		/// </summary>
		/// <value>The log file database connection string.</value>
		/// <remarks>This is a helper accessor at the top-level settings class.
		/// Using the class-within-a-class paradigm to initially wipe out the legacy API.</remarks>
		public static String LogDatabaseConnectionString { get { return SharedSettingsImpl.Instance.LogDatabaseConnectionString; } }

		/// <summary>
		/// Implements section handling for deserializing configuration section using <see cref="SharedSettingsImpl"/>.
		/// </summary>
		private sealed class Handler : ConfigSectionHandlerBase
		{
			/// <summary>
			/// The type to be deserialized.
			/// </summary>
			/// <value>The type to be deserialized.</value>
			/// <remarks>Override this method to specify a different type to be deserialized.</remarks>
			protected override Type DeserializedType { get { return typeof(SharedSettingsImpl); } }
		}

		/// <summary>
		/// Defines common settings for Renlerio shared settings.
		/// </summary>
		[XmlRoot("shared")]
		public sealed class SharedSettingsImpl
		{
			/// <summary>
			/// Gets the singleton instance.
			/// </summary>
			/// <value>The singleton instance.</value>
			internal static SharedSettingsImpl Instance { get { return ImplProvider.Instance ?? new SharedSettingsImpl(); } }

			/// <summary>
			/// Initializes a new instance with default settings.
			/// </summary>
			public SharedSettingsImpl()
			{
			    // A logTarget element that is not configured leaves the log target at the file
			    // system.
			    LogTarget = LogTargetType.FileSystem;
				// The log database connection string has no default and stays null until
				// configuration sets it.
				LogDatabaseConnectionString = null; // Force users to configure in config to prevent security issues
			}

			/// <summary>
			/// Gets or sets the log target type.
			/// </summary>
			/// <value>The log target type.</value>
			[XmlElement("logTarget")]
			public LogTargetType LogTarget { get; set; }

			private String _logPath;

			/// <summary>
			/// Gets or sets the log file path.
			/// </summary>
			/// <value>The log file path.</value>
			[XmlElement("logPath")]
			public String LogPath
			{
				get
				{
					// An empty configured path is treated as missing and replaced with a default.
					if (String.IsNullOrEmpty(_logPath))
					{
						// The named default log folder is used only if it already exists;
						// otherwise the user's temp folder is used.
						String defaultLogPath = NamedPath.DefaultLogPath;
						// The chosen fallback is cached, so the directory check runs only once per
						// instance.
						_logPath = Directory.Exists(defaultLogPath) ? defaultLogPath : Path.GetTempPath();
					}

					// Environment variables are expanded on every read and never stored, so %VAR%
					// tokens stay in _logPath.
					return Environment.ExpandEnvironmentVariables(_logPath);
				}
				// Setting null or empty makes the next read pick the default path again.
				set { _logPath = value; }
			}

			/// <summary>
			/// Gets or sets the logging database connection string.
			/// </summary>
			/// <value>The logging database connection string.</value>
			[XmlElement("logDatabaseConnectionString")]
			public String LogDatabaseConnectionString { get; set; }

			/// <summary>
			/// Provides the singleton instance.
			/// </summary>
			/// <remarks>Using two-step approach for thread-safe singleton initialization.  When
			/// using XML serialization to instantiate a <see cref="SharedSettingsImpl"/> type, we
			/// need to store the created instance.  This allows the type to be accessed by <see cref="Instance"/>
			/// for later retrieval of settings.</remarks>
			private class ImplProvider
			{
				/// <summary>
				/// The instance created from deserializing configuration from <see cref="SharedSettings.Handler"/>.
				/// </summary>
				internal static readonly SharedSettingsImpl Instance = ConfigurationManager.GetSection("Renlerio/shared") as SharedSettingsImpl;
			}
		}
	}

	#endregion SharedSettings
}
