using System;
using System.ComponentModel;
using System.Configuration;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Common.Xml;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.Common.Configuration
{
	#region DataConfigSettings

	/// <summary>
	/// Accessor for static configuration of database settings.
	/// </summary>
	/// <example>string connectionString = DataConfigSettings.ConnectionString;</example>
	public sealed class DataConfigSettings
	{
		/// <summary>
		/// The default server to use if one is not specified in configuration.
		/// </summary>
		public const String DefaultServer = @"(local)";

		/// <summary>
		/// The default user name to use if one is not specified in configuration.
		/// </summary>
		public const String DefaultUserName = "SSPI";

        /// <summary>
		/// The default database name to use if one is not specified in configuration.
		/// </summary>
        public const String DefaultDatabaseName = "Renlerio";

		/// <summary>
		/// The default database connection timeout to use, in seconds if one is not specified in configuration.
		/// </summary>
		public const Int32 DefaultConnectionTimeout = 15;

		/// <summary>
		/// The default database command timeout to use, in seconds if one is not specified in configuration.
		/// </summary>
		public const Int32 DefaultCommandTimeout = 30;

		/// <summary>
		/// The default database minimum pool size to use if one is not specified in configuration.
		/// </summary>
		public const Int32 DefaultMinPoolSize = -1;

		/// <summary>
		/// The default database maximum pool size to use if one is not specified in configuration.
		/// </summary>
		public const Int32 DefaultMaxPoolSize = -1;

		/// <summary>
		/// This class cannot be instantiated.
		/// </summary>
		private DataConfigSettings()
		{
		}
		
		/// <summary>
		/// Gets the default connections string.
		/// </summary>
		/// <returns>The connection string of the Renlerio database.</returns>
		/// <remarks>
		/// DEPRECATED: This function has been moved to DataContext::GetConnectionString().
		/// </remarks>
		[Obsolete("GetConnectionString() functionality has been moved to DataContext.  Please update code accordingly.")]
		public static String GetConnectionString()
		{
			// Callers that pass no pool get the Default option from DataContext; this wrapper adds
			// nothing else.
			return DataContext.Current.GetConnectionString(ConnectionPoolOption.Default);
		}

		/// <summary>
		/// Gets the configured database connection string for named pool.
		/// </summary>
		/// <param name="pool">The named database connection pool.</param>
		/// <returns>The connection string of the Renlerio database.</returns>
		/// <remarks>
		/// DEPRECATED: This function has been moved to DataContext::GetConnectionString().
		/// </remarks>
		[Obsolete("GetConnectionString() functionality has been moved to DataContext.  Please update code accordingly.")]
		public static String GetConnectionString(ConnectionPoolOption pool)
		{
			// The pool option is passed through unchanged to the current DataContext.
			return DataContext.Current.GetConnectionString(pool);
		}

		/// <summary>
		/// Gets database credentials from an Renlerio.Tools.DesignCenter XML <code>XPathNavigator</code>.
		/// </summary>
		/// <param name="nav">The <code>XPathNavigator</code> containing database settings. Should contain the root node for the database settings (e.g. /Renlerio/database).</param>
		/// <returns>The populated database credentials.</returns>
		public static DatabaseCredentials GetCredentialsFromXml(XPathNavigator nav)
		{
			// Missing server or dbName nodes yield null here, not DefaultServer or
			// DefaultDatabaseName, unlike the configuration-file path.
			String serverName = XmlCommon.GetNodeValue(nav, "./server", null);
			String dbName = XmlCommon.GetNodeValue(nav, "./dbName", null);
			// The fallback user name here is "REVERT", not DefaultUserName, so a missing userName
			// node differs from a missing config element.
			String userName = XmlCommon.GetNodeValue(nav, "./userName", "REVERT");
			String rawPassword = XmlCommon.GetNodeValue(nav, "./password", null);
			String decryptedPassword;
			// A value that cannot be decrypted is used as-is, so both encrypted and plain-text
			// passwords are accepted.
			String password = (StringEncryptor.TryDecrypt(rawPassword, out decryptedPassword) == true) ? decryptedPassword : rawPassword;

			// Pool sizes are always the defaults here; the XML passed in cannot set them.
			return new DatabaseCredentials(serverName, dbName, userName, password, DataConfigSettings.DefaultMinPoolSize, DataConfigSettings.DefaultMaxPoolSize);
		}
        
		/// <summary>
		/// Gets the database credentials defined by the DataConfigSettings instance.
		/// </summary>
		/// <returns>The database credentials.</returns>
		public static DatabaseCredentials GetCredentials()
		{
			// When the configuration section is absent, this returns credentials built from the
			// field defaults.
			return DataConfigSettingsImpl.Instance.GetCredentials();
		}

		/// <summary>
		/// Gets the name of the server.
		/// </summary>
		/// <value>The name of the server.</value>
		/// <remarks>This is a helper accessor at the top-level settings class.
		/// Using the class-within-a-class paradigm to initially wipe out the legacy API.</remarks>
		public static String ServerName
		{
			// Each call without a configured section builds a fresh default instance, so values
			// set on that instance are not kept.
			get { return DataConfigSettingsImpl.Instance.Server; }
		}

		/// <summary>
		/// Gets the name of the database.
		/// </summary>
		/// <value>The name of the database.</value>
		/// <remarks>This is a helper accessor at the top-level settings class.
		/// Using the class-within-a-class paradigm to initially wipe out the legacy API.</remarks>
		public static String DatabaseName
		{
			get { return DataConfigSettingsImpl.Instance.DatabaseName; }
		}

		/// <summary>
		/// Implements section handling for deserializing configuration section using <see cref="DataConfigSettingsImpl"/>.
		/// </summary>
		private class Handler : ConfigSectionHandlerBase
		{
			/// <summary>
			/// The type to be deserialized.
			/// </summary>
			/// <value>The type to be deserialized.</value>
			/// <remarks>Override this method to specify a different type to be deserialized.</remarks>
			protected override Type DeserializedType
			{
				get { return typeof(DataConfigSettingsImpl); }
			}
		}

		/// <summary>
		/// Defines database settings.
		/// </summary>
		[XmlRoot("database")]
		public sealed class DataConfigSettingsImpl
		{
			/// <summary>
			/// Gets the singleton instance.
			/// </summary>
			/// <value>The singleton instance.</value>
			internal static DataConfigSettingsImpl Instance
			{
				// A missing or wrongly typed section leaves ImplProvider.Instance null, and a new
				// default instance is returned on every access.
				get { return ImplProvider.Instance ?? new DataConfigSettingsImpl(); }
			}

			/// <summary>
			/// Initializes a new instance with default settings.
			/// </summary>
			public DataConfigSettingsImpl()
			{
			}

			/// <summary>
			/// Gets or sets the server.
			/// </summary>
			/// <value>The server.</value>
			[XmlElement("server")]
			public String Server
			{
				get { return _server; }
				set { _server = value; }
			}

			/// <summary>
			/// Gets or sets the name of the Designer database.
			/// </summary>
			/// <value>The name of the Designer database.</value>
			[XmlElement("dbName")]
			public String DatabaseName
			{
				get { return _dbName; }
				set { _dbName = value; }
			}

			/// <summary>
			/// Gets or sets the name of the user.
			/// </summary>
			/// <value>The name of the user.</value>
			[XmlElement("userName")]
			public String UserName
			{
				get { return _userName; }
				// Null or empty input resets the user name to DefaultUserName, so the getter never
				// returns an empty value.
				set { _userName = String.IsNullOrEmpty(value) ? DefaultUserName : value; }
			}
			
			/// <summary>
			/// Gets or sets the password.
			/// </summary>
			/// <value>The password.</value>
			[XmlElement("password")]
			public String Password
			{
				get { return _password; }
				set
				{
					string plainText;
					// Decryption is attempted on every set; if it fails, the raw value is kept, so
					// plain-text passwords still work.
					_password = StringEncryptor.TryDecrypt(value, out plainText) ? plainText : value;
				}
			}

			/// <summary>
			/// Gets or sets the connection timeout.
			/// </summary>
			/// <value>The connection timeout.</value>
			[XmlElement("connectionTimeout")]
			public Int32 ConnectionTimeout
			{
				get { return _connectionTimeout; }
				set { _connectionTimeout = value; }
			}

			/// <summary>
			/// Gets or sets the command timeout.
			/// </summary>
			/// <value>The command timeout.</value>
			[XmlElement("commandTimeout")]
			public Int32 CommandTimeout
			{
				get { return _commandTimeout; }
				set { _commandTimeout = value; }
			}

			/// <summary>
			/// Gets or sets a flag to use pooling.
			/// </summary>
			/// <value>The flag to use pooling.</value>
			[XmlElement("usePooling")]
			public Boolean UsePooling
			{
				get { return _usePooling; }
				set { _usePooling = value; }
			}

			/// <summary>
			/// Gets or sets the minimum pool size.
			/// </summary>
			/// <value>The minimum pool size.</value>
			[XmlElement("minPoolSize")]
			public Int32 MinPoolSize
			{
				get { return _minPoolSize; }
				set { _minPoolSize = value; }
			}

			/// <summary>
			/// Gets or sets the maximum pool size.
			/// </summary>
			/// <value>The maximum pool size.</value>
			[XmlElement("maxPoolSize")]
			public Int32 MaxPoolSize
			{
				get { return _maxPoolSize; }
				set { _maxPoolSize = value; }
			}

			/// <summary>
			/// Gets the database credentials from the settings.
			/// </summary>
			/// <returns>The database credentials.</returns>
			internal DatabaseCredentials GetCredentials()
			{
				// The timeouts and UsePooling flag are not carried into the credentials; only the
				// server, name, user, password and pool sizes are.
				return new DatabaseCredentials(_server, _dbName, _userName, _password, MinPoolSize, MaxPoolSize);
			}

			// internal/backing property members
			#region internal/backing property members
			private String _server = DefaultServer;
			private String _dbName = DefaultDatabaseName;
			private String _userName = DefaultUserName;
			private String _password = String.Empty;
			private Int32 _connectionTimeout = DefaultConnectionTimeout;
			private Int32 _commandTimeout = DefaultCommandTimeout;
			/// <summary>
			/// A pool size of -1 is the default value for both limits.
			/// </summary>
			private Int32 _minPoolSize = DefaultMinPoolSize;
			private Int32 _maxPoolSize = DefaultMaxPoolSize;
            /// <summary>
            /// Pooling is on by default; a missing usePooling element leaves it true.
            /// </summary>
            private Boolean _usePooling = true;
			#endregion internal/backing property members

			/// <summary>
			/// Provides the singleton instance.
			/// </summary>
			/// <remarks>Using two-step approach for thread-safe singleton initialization.  When
			/// using XML serialization to instantiate a <see cref="DataConfigSettingsImpl"/> type, we
			/// need to store the created instance.  This allows the type to be accessed by <see cref="Instance"/>
			/// for later retrieval of settings.</remarks>
			private class ImplProvider
			{
				/// <summary>
				/// The instance created from deserializing configuration from <see cref="DataConfigSettings.Handler"/>.
				/// </summary>
				internal static readonly DataConfigSettingsImpl Instance = ConfigurationManager.GetSection("Renlerio/database") as DataConfigSettingsImpl;
			}
		}
	}

	#endregion DataConfigSettings
}
