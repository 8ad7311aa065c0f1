/*
 * Holds the settings for direct SQL access to a CRM organization database and turns them into one
 * connection string the first time the type is initialized. A nested settings object is read from
 * the "Renlerio/crmsql" configuration section, or built with defaults when that section is
 * missing. That object also decides from the CRM integration settings whether SQL use is allowed.
 * The static constructor runs getCnStr, which checks Enabled, asks resolveCrmDbName for the server
 * and database, and builds the string. Any failure there is logged and switches the shared
 * settings object to disabled. Every static property reads through that one shared settings
 * instance.
 */
using System;
using System.Configuration;
using System.Data;
using Renlerio.Common.Configuration;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Common.Integration.MSCrm.Configuration
{
    /// <summary>
    /// Static-only facade over a single shared CRMSQLSettingsImpl; the connection string is built
    /// once, in the static constructor, and held for the life of the type.
    /// </summary>
    public sealed class CRMSQLSettings
    {
        /// <summary>
        /// Settings object that the crmsql section is deserialized into; the CRM-derived flags are
        /// fixed in the constructor and never come from the XML.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("crmsql")]
        public sealed class CRMSQLSettingsImpl
        {
            /// <summary>
            /// The next three fields are readonly, so they reflect the CRM integration settings as
            /// they stood when this object was constructed.
            /// </summary>
            private readonly string _crmOrgName;
            private readonly bool _isCrmWebsite;
            private readonly bool _isCrmSqlAllowed;

            /// <summary>
            /// Backed by a static field in a nested holder class, so the section is read once and
            /// every caller shares the same object, including changes made through Disable.
            /// </summary>
            internal static CRMSQLSettingsImpl Instance => CRMSQLSettingsImpl.ImplProvider.Instance;

            private string _userName = DefaultUserName;
            private string _password = DefaultPassword;

            /// <summary>
            /// Assigns defaults first, so any of these elements that the section leaves out keep
            /// these values; the connection timeout defaults to 15 seconds.
            /// </summary>
            public CRMSQLSettingsImpl()
            {
                Enabled = DefaultEnabled;
                DatabaseName = DefaultDatabaseName;
                Server = DefaultServer;
                ConnectionTimeout = 15;

                // Without a CRM integration section the site is treated as not being a CRM
                // website, so Enabled can never be true and no connection string is built.
                if (MSCrmSettings.SectionExists)
                {
                    _isCrmWebsite = true;
                    // SQL access is allowed only when the configured CRM root URL is not
                    // recognized as a CRM Online URL; for example, an online root URL makes
                    // IsAllowed false even when enabled is set in the section.
                    _isCrmSqlAllowed = !CrmIdentifier.IsCrmOnlineUrl(MSCrmSettings.CrmRootUrl);
                    _crmOrgName = MSCrmSettings.CrmOrganization;
                }
                else
                {
                    _isCrmWebsite = false;
                    _isCrmSqlAllowed = false;
                    _crmOrgName = null;
                }
            }

            /// <summary>
            /// Indicates whether this integration is running on a Dynamics CRM website.
            /// </summary>
            public bool IsCrmWebsite => _isCrmWebsite;

            /// <summary>
            /// Indicates whether SQL access to organization data is allowed.
            /// </summary>
            public bool IsAllowed => _isCrmSqlAllowed;

            /// <summary>
            /// Gets the CRM organization identifier. This value is automatically populated 
            /// from the &lt;mscrmIntegratorSettings&gt; configuration element.
            /// </summary>
            public string CrmOrgName => _crmOrgName;

            /// <summary>
            /// Gets or sets the SQL connection timeout (in seconds).
            /// </summary>
            [System.Xml.Serialization.XmlElement("connectionTimeout")]
            public int ConnectionTimeout { get; set; }

            /// <summary>
            /// Gets or sets the network name of the database server.
            /// </summary>
            [System.Xml.Serialization.XmlElement("server")]
            public string Server { get; set; }

            /// <summary>
            /// Gets or sets the name of the SQL database containing
            /// the CRM data.
            /// </summary>
            [System.Xml.Serialization.XmlElement("dbName")]
            public string DatabaseName { get; set; }

            /// <summary>
            /// Access the SQL database with SQL Authentication instead of Windows Integrated Authentication
            /// by providing a non-null userName setting.
            /// </summary>
            [System.Xml.Serialization.XmlElement("userName")]
            public string UserName
            {
                get { return _userName; }
                set
                {
                    // An empty or missing value is not stored; it falls back to DefaultUserName,
                    // so UserName returns DefaultUserName rather than null or "".
                    _userName = String.IsNullOrEmpty(value) ? DefaultUserName : value;
                }
            }

            [System.Xml.Serialization.XmlElement("password")]
            public string Password
            {
                get { return _password; }
                set
                {
                    // TryDecrypt only replaces &_password if result is successful.
                    string plaintext;
                    // A value is stored only when TryDecrypt succeeds; otherwise the previous
                    // password, initially DefaultPassword, is kept unchanged.
                    _password = StringEncryptor.TryDecrypt(value, out plaintext) ? plaintext : _password;
                }
            }

            [System.Xml.Serialization.XmlElement("enabled")]
            public bool Enabled { get; set; }

            public const string DefaultServer = "";
            public const string DefaultDatabaseName = "";
            public const string DefaultUserName = "REVERT";
            public const string DefaultPassword = "";
            public const bool   DefaultEnabled = false;

            private class ImplProvider
            {
                /// <summary>
                /// The as-cast yields null when the section is absent or of another type, and the
                /// fallback then supplies a default-constructed object, so Instance is never null.
                /// </summary>
                internal static readonly CRMSQLSettingsImpl Instance =
                    ConfigurationManager.GetSection("Renlerio/crmsql") as CRMSQLSettingsImpl ?? new CRMSQLSettingsImpl();
            }
        }

        /// <summary>
        /// Config section handler for the crmsql section; it names CRMSQLSettingsImpl as the type
        /// that its base class deserializes the section into.
        /// </summary>
        private sealed class Handler : ConfigSectionHandlerBase
        {
            protected override Type DeserializedType { get { return typeof(CRMSQLSettingsImpl); } }
        }

        private CRMSQLSettings() { }

        /// <summary>
        /// Name of the CRM configuration database that is queried to find an organization's
        /// database when no database name is configured.
        /// </summary>
        private const string MSCrmConfigDatabase = "MSCRM_CONFIG";
        /// <summary>
        /// Length given to the NVarChar parameter that carries the organization name in the lookup
        /// query.
        /// </summary>
        private const int FieldLen_CrmOrgName = 123;

        private static readonly string _connectionString;

        /// <summary>
        /// Runs getCnStr once; getCnStr reads Enabled and the other static properties, so it
        /// touches CRMSQLSettingsImpl.Instance and, through the Impl constructor, the CRM
        /// integration settings.
        /// </summary>
        static CRMSQLSettings()
        {
            _connectionString = getCnStr(CRMSQLSettingsImpl.Instance.CrmOrgName);
        }

        public static bool IsCrmWebsite
        {
            get { return CRMSQLSettingsImpl.Instance.IsCrmWebsite; }
        }

        public static int ConnectionTimeout
        {
            get { return CRMSQLSettingsImpl.Instance.ConnectionTimeout; }
        }

        public static string ServerName
        {
            get { return CRMSQLSettingsImpl.Instance.Server; }
        }

        public static string DatabaseName
        {
            get { return CRMSQLSettingsImpl.Instance.DatabaseName; }
        }

        public static string UserName
        {
            get { return CRMSQLSettingsImpl.Instance.UserName; }
        }

        public static string Password
        {
            get { return CRMSQLSettingsImpl.Instance.Password; }
        }

        public static bool Enabled
        {
            // All three conditions are needed: a CRM integration section exists, its root URL is
            // not a CRM Online URL, and the crmsql section sets enabled to true.
            get { return CRMSQLSettingsImpl.Instance.IsCrmWebsite && CRMSQLSettingsImpl.Instance.IsAllowed && CRMSQLSettingsImpl.Instance.Enabled; }
        }

        public static string ConnectionString
        {
            get { return _connectionString; }
        }

        /// <summary>
        /// Changes the shared instance, so Enabled returns false for every later caller; the
        /// connection string already held in _connectionString is not recomputed.
        /// </summary>
        public static void Disable()
        {
            CRMSQLSettingsImpl.Instance.Enabled = false;
        }

        /// <summary>
        /// Returns null when SQL access is not enabled or when any step fails; on failure it also
        /// calls Disable, so Enabled and ConnectionString are consistent afterwards.
        /// </summary>
        private static string getCnStr(string orgName)
        {
            string connectionString = null;
            DatabaseCredentials creds = null;

            if (Enabled)
            {
                try
                {
                    string instanceName;
                    string dbName;

                    resolveCrmDbName(orgName, out instanceName, out dbName);

                    // Reached with empty values when no server is configured, because
                    // resolveCrmDbName then returns early; the exception is caught below like any
                    // other failure.
                    if ( String.IsNullOrEmpty(instanceName) || String.IsNullOrEmpty(dbName) )
                    {
                        throw new Exception(String.Concat("Invalid SQL Instance Name or Database Name for CRMSQL function.\r\n",
                                                          "Please update the CRMSQL Function Settings in the web.config file on the server.\r\n",
                                                          "CRM Organization: ", orgName ?? "(NULL)"));
                    }

                    creds = new DatabaseCredentials
                    {
                        Server = instanceName,
                        Database = dbName,
                        UserName = UserName,
                        Password = Password
                    };

                    connectionString = creds.GetConnectionString();
                    // 15 is the constructor default, so only a different value is appended; for
                    // example, a timeout of 60 adds "; Connection Timeout=60" to the end of the
                    // string.
                    if (ConnectionTimeout != 15)
                        connectionString = String.Concat(connectionString, "; Connection Timeout=", ConnectionTimeout.ToString());
                }
                catch (Exception ex)
                {
                    // Logs the organization and the credentials' log text, or "(NULL)" if the
                    // failure came before the credentials were built, then disables the function.
                    Log.WriteException(ex, String.Concat("Error building connection string for CRMSQL; disabling function.",
                                                         "\r\nCRM Organization:     ", orgName ?? "(NULL)",
                                                         "\r\nDatabase Credentials: ", creds == null ? "(NULL)" : creds.GetLogText()));
                    Disable();
                }
            }
            return connectionString;
        }

        /// <summary>
        /// Starts from the configured server and database name. When a server is set but no
        /// database is, it looks the organization up in the CRM configuration database on that same
        /// server.
        /// </summary>
        private static void resolveCrmDbName(string orgName, out string instanceName, out string dbName)
        {
            instanceName = ServerName;
            dbName       = DatabaseName;

            // No server means nothing can be resolved; both outputs stay as configured and the
            // caller rejects the empty instance name.
            if (String.IsNullOrEmpty(instanceName)) return;

            if ( String.IsNullOrEmpty(dbName) )
            {
                // The lookup needs an organization name, so a blank one stops here with guidance
                // to set either the CRM organization or an explicit database name.
                if (String.IsNullOrWhiteSpace(orgName))
                {
                    throw new Exception("Invalid CRM Organization Name specification for CRMSQL function.\r\n" +
                                        "Please update the Microsoft CRM Settings in the web.config file on the server to specify the CRM organization " +
                                        "or explicitly set the database name in the CRMSQL Function Settings.");
                }

                // Connects to the configuration database on the configured server using the same
                // user name and password that the organization database will use.
                DatabaseCredentials creds = new DatabaseCredentials(ServerName, MSCrmConfigDatabase, UserName, Password, -1, -1);

                string errMsg;
                // Testing connectivity first lets the caller log the connection error message
                // instead of a failure from the query itself.
                if ( !DataUtil.TestDatabaseConnectivity(creds, out errMsg) )
                    throw new Exception(errMsg);

                using ( var cmd = new DataCommand(@"SELECT SqlServerName, DatabaseName FROM Organization WHERE UniqueName = @orgName") )
                {
                    cmd.Credentials = creds;
                    cmd.AddParameter("@orgName", DataType.NVarChar, FieldLen_CrmOrgName).Value = orgName;

                    using ( var rdr = Data.GetDataReader(cmd) )
                    {
                        // Only the first matching row is used; its server name and database name
                        // replace the configured values.
                        if (rdr.Read())
                        {
                            instanceName = rdr.GetString(0);
                            dbName       = rdr.GetString(1);
                        }
                        else
                        {
                            throw new Exception(String.Concat("Unable to resolve database information for CRM Organization.\r\n",
                                                              MSCrmConfigDatabase, ".Organization table has no record for organization \"", orgName, "\"."));
                        }
                    }
                }
            }
        }
    }
}
