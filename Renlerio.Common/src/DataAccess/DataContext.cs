/*
 * Holds the default database settings that DataConnection uses when a command has no credentials.
 * A context comes from the configuration settings, from a parsed connection string, or as a marker
 * that forbids default connections; _dataSource records which and steers every later lookup.
 * Current is one static slot shared by all threads, and its getter throws until it is set. Setting
 * getters read _dataSettings only after initSettings has rejected the marker mode. The pooled
 * connection string is fixed at construction, while the configuration mode builds a non-pooled one
 * on each request.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Security.Permissions;
using static Renlerio.Common.Configuration.DataConfigSettings;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;

namespace Renlerio.Common.DataAccess
{
    public class DataContext
    {
        // the default context is intended to be a connection to the customer's database

        // this is the assumed DataContext if none has been initialized explicitly
        // NOTE: THIS CLASS IS IN INFRASTRUCTURE LAYER TO MINIMIZE DEPENDENCIES IN BASE CLASS(ES)
        // APPLICATIONS SHOULD USE EXPLICIT CONNECTION METHODS OF THE DATA ACCESSOR IN THEIR INFRASTRUCTURE

        private const string ExplicitConnectionsWarning = "DataContext not initialized; explicit connections required.";

        private readonly DataSource _dataSource;

        /// <summary>
        /// Pooled connection string: built from the settings for ConfigFile, the caller's text
        /// verbatim for ConnectionString, null for None.
        /// </summary>
        private readonly string _connectionString;
        private readonly DataConfigSettingsImpl _dataSettings = null;

        /// <summary>
        /// _dataSource and _dataSettings must be assigned before buildConnectionString, which reads
        /// them through the property getters. Null settings skip the build, which keeps the None
        /// mode from reaching initSettings here.
        /// </summary>
        private DataContext(DataSource dataSource, DataConfigSettingsImpl dataSettings)
        {
            _dataSource = dataSource;
            _dataSettings = dataSettings;

            _connectionString = dataSettings == null ? null : buildConnectionString(ConnectionPoolOption.Default);
        }

        /// <summary>
        /// The string is parsed only so the getters can report its parts; integrated security is
        /// stored as the SSPI user name, so ImpersonateUser reads true. GetConnectionString returns
        /// the text unchanged.
        /// </summary>
        private DataContext(string connectionString)
        {
            _dataSource = DataSource.ConnectionString;

            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);

            _dataSettings = new DataConfigSettingsImpl
            {
                Server = connectionStringBuilder.DataSource,
                DatabaseName = connectionStringBuilder.InitialCatalog,
                UserName = connectionStringBuilder.IntegratedSecurity ? Data.SSPI : connectionStringBuilder.UserID,
                Password = connectionStringBuilder.Password,
                ConnectionTimeout = connectionStringBuilder.ConnectTimeout,
                UsePooling = connectionStringBuilder.Pooling,
                MinPoolSize = connectionStringBuilder.MinPoolSize,
                MaxPoolSize = connectionStringBuilder.MaxPoolSize
            };

            _connectionString = connectionString;
        }

        public static DataContext InitFromConnectionString(string connectionString)
        {
            return new DataContext(connectionString);
        }

        public static DataContext InitFromConfig()
        {
            // configuration file connection settings only
            return new DataContext(DataSource.ConfigFile, DataConfigSettingsImpl.Instance);
        }

        /// <summary>
        /// Its getters throw and GetConnectionString returns null, so while it is Current,
        /// DataConnection builds no default connection.
        /// </summary>
        public static DataContext InitRequiringExplicitConnections()
        {
            return new DataContext(DataSource.None, null);
        }

        public bool RequiresExplicitConnections
        {
            get
            {
                return (_dataSource == DataSource.None);
            }
        }


        /// <summary>
        /// Each getter calls initSettings first, so any of them throws on a None context.
        /// </summary>
        public string Server { get { return getServer(); } }
        public string DatabaseName { get { return getDatabaseName(); } }
        public string UserName { get { return getUserName(); } }
        public string Password { get { return getPassword(); } }
        public int ConnectionTimeout { get { return getConnectionTimeout(); } }
        public bool UsePooling { get { return getUsePooling(); } }
        public int MinPoolSize { get { return getMinPoolSize(); } }
        public int MaxPoolSize { get { return getMaxPoolSize(); } }

        /// <summary>
        /// SSPI and IMPERSONATE count as impersonation and REVERT only as RevertUser, though
        /// buildConnectionString turns all three into integrated security.
        /// </summary>
        public bool ImpersonateUser { get { return Data.SSPI.AreEqual(UserName) || Data.IMPERSONATE.AreEqual(UserName); } }
        public bool RevertUser { get { return Data.REVERT.AreEqual(UserName); } }

        private string getServer()
        {
            initSettings();
            return _dataSettings.Server;
        }

        private string getDatabaseName()
        {
            initSettings();
            return _dataSettings.DatabaseName;
        }

        private string getUserName()
        {
            initSettings();
            return _dataSettings.UserName;
        }

        private string getPassword()
        {
            initSettings();
            return _dataSettings.Password;
        }

        private int getConnectionTimeout()
        {
            initSettings();
            return _dataSettings.ConnectionTimeout;
        }

        private bool getUsePooling()
        {
            initSettings();
            return _dataSettings.UsePooling;
        }

        private int getMinPoolSize()
        {
            initSettings();
            return _dataSettings.MinPoolSize;
        }

        private int getMaxPoolSize()
        {
            initSettings();
            return _dataSettings.MaxPoolSize;
        }

        private enum DataSource
        {
            None = 0,
            ConfigFile = 1,
            ConnectionString = 2
        }


        /// <summary>
        /// The setter rejects null, so Clear is the only way to empty the slot; IsSet tests it
        /// without the getter's exception.
        /// </summary>
        public static DataContext Current
        {
            get
            {
                if (_current == null)
                {
                    throw new System.ArgumentException("DataContext has not been initialized.");
                }

                return _current;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value", "DataContext cannot be NULL.  Use DataContext.UseConfigSettings instead.");
                }
                _current = value;
            }
        }

        public static bool IsSet => _current != null;

        public static void Clear()
        {
            _current = null;
        }

        /// <summary>
        /// For None this returns the shared DatabaseCredentials.Empty, not a new object. Pool sizes
        /// carry over; ConnectionTimeout and UsePooling do not.
        /// </summary>
        public DatabaseCredentials GetCredentials()
        {
            switch (_dataSource)
            {
                case DataSource.ConfigFile:
                case DataSource.ConnectionString:
                    return new DatabaseCredentials(Server, DatabaseName, UserName, Password, MinPoolSize, MaxPoolSize);

                default:
                    return DatabaseCredentials.Empty;
            }
        }

        /// <summary>
        /// In ConnectionString mode the stored text comes back for either pool option, so the ";
        /// Pooling=false" that DataConnection appends is what disables pooling there.
        /// </summary>
        public string GetConnectionString(ConnectionPoolOption pool = ConnectionPoolOption.Default)
        {
            switch (_dataSource)
            {
                case DataSource.ConfigFile:
                    return getConnectionString(pool);
                case DataSource.ConnectionString:
                    return _connectionString;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A present password is masked with asterisks; an empty database name prints as (default).
        /// </summary>
        public string GetLogText()
        {
            return string.Format
                   (
                       "{{DatabaseContext Settings: Server={0}; Database={1}; UserName={2}; Password={3}; ConnectionTimeout={4}; UsePooling={5}; MinPoolSize={6}; MaxPoolSize={7}",
                       Server,
                       string.IsNullOrEmpty(DatabaseName) ? "(default)" : DatabaseName,
                       UserName,
                       string.IsNullOrEmpty(Password) ? string.Empty : "********",
                       ConnectionTimeout,
                       UsePooling,
                       MinPoolSize,
                       MaxPoolSize
                   );
        }

        //----
        // Private members
        //--
        private static DataContext _current;

        /// <summary>
        /// The only guard on the settings: None throws ExplicitConnectionsWarning, and the other
        /// modes pass. In None mode _dataSettings is null, so the getters depend on this throw
        /// coming first.
        /// </summary>
        private void initSettings()
        {
            switch (_dataSource)
            {
                case DataSource.None:
                    throw new Exception(ExplicitConnectionsWarning);
            }
        }

        /// <summary>
        /// Pooled requests reuse the string from construction; non-pooled ones rebuild it each
        /// time.
        /// </summary>
        private string getConnectionString(ConnectionPoolOption pool)
        {
            if (ConnectionPoolOption.NotPooled == pool)
            {
                return buildConnectionString(ConnectionPoolOption.NotPooled);
            }

            return _connectionString;
        }

        /// <summary>
        /// SSPI, IMPERSONATE and REVERT all select integrated security and send no password; any
        /// other user name is sent together with the password.
        /// </summary>
        private string buildConnectionString(ConnectionPoolOption pool)
        {
            ExpConnectionStringBuilder bldr = new ExpConnectionStringBuilder();

            bldr.Database = DatabaseName;
            bldr.Server = Server;

            bldr.Server = Server;

            var imp = UserName;

            if (Data.SSPI.AreEqual(imp) || Data.IMPERSONATE.AreEqual(imp) || Data.REVERT.AreEqual(imp))
            {
                bldr.IntegratedSecurity = true;
            }
            else
            {
                bldr.UserName = imp;
                bldr.Password = Password;
            }

            // Written only when it differs from DefaultConnectionTimeout; otherwise the builder
            // keeps its own default.
            if (DefaultConnectionTimeout != ConnectionTimeout)
            {
                bldr.ConnectionTimeout = ConnectionTimeout;
            }

            // Pooling needs both a pooled request and UsePooling. Example: UsePooling true,
            // MinPoolSize 0, MaxPoolSize 50 and a Default request give pooling with MaxPoolSize 50
            // and no minimum; a NotPooled request gives NotPooled and sets neither size.
            bool usePooling = (ConnectionPoolOption.NotPooled != pool) && UsePooling;
            if (!usePooling)
            {
                bldr.ConnectionPoolOption = ConnectionPoolOption.NotPooled;
            }

            // Sizes of zero or below are left unset.
            if (usePooling && MinPoolSize > 0)
            {
                bldr.MinPoolSize = MinPoolSize;
            }

            if (usePooling && MaxPoolSize > 0)
            {
                bldr.MaxPoolSize = MaxPoolSize;
            }

            return bldr.GetConnectionString();
        }
    }
}
