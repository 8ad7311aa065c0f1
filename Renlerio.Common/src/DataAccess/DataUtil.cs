using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Microsoft.Data.SqlClient;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;


namespace Renlerio.Common.DataAccess
{
    // DataUtil utility class

    /// <summary>
    /// Wrapper class for useful data utility methods.
    /// </summary>
    public static class DataUtil
    {
        #region Public methods

        /// <summary>
        /// Attempts to connect to the database server.
        /// </summary>
        /// <param name="credentials">The credentials to use when logging in.</param>
        /// <returns>True if the connection succeeds; false otherwise.</returns>
        public static bool TestServerConnectivity(ServerCredentials credentials)
        {
            string failMsg;
            return TestServerConnectivity(credentials, out failMsg);
        }

        /// <summary>
        /// Attempts to connect to the database server.
        /// </summary>
        /// <param name="credentials">The credentials to use when logging in.</param>
        /// <param name="failureMessage">An error message if the connection test fails.</param>
        /// <returns>True if the connection succeeds; false otherwise.</returns>
        public static bool TestServerConnectivity(ServerCredentials credentials, out string failureMessage)
        {
            return testConnectivity(credentials, out failureMessage);
        }

        /// <summary>
        /// Attempts to connect to the database.
        /// </summary>
        /// <param name="credentials">The credentials to use when logging in.</param>
        /// <returns>True if the connection succeeds; false otherwise.</returns>
        public static bool TestDatabaseConnectivity(DatabaseCredentials credentials)
        {
            string failMsg;
            return TestDatabaseConnectivity(credentials, out failMsg);
        }

        /// <summary>
        /// Attempts to connect to the database.
        /// </summary>
        /// <param name="credentials">The credentials to use when logging in.</param>
        /// <param name="failureMessage">An error message if the connection test fails.</param>
        /// <returns>True if the connection succeeds; false otherwise.</returns>
        public static bool TestDatabaseConnectivity(DatabaseCredentials credentials, out string failureMessage)
        {
            return testConnectivity(credentials, out failureMessage);
        }

        /// <summary>
        /// Attempts to connect to the database and determines whether it is a valid
        /// database for Renlerio.
        /// </summary>
        /// <param name="credentials">The credentials to use when logging in.</param>
        /// <returns>An enumerated test result value.</returns>
        public static TestRenlerioDatabaseResult TestRenlerioDatabase(DatabaseCredentials credentials)
        {
            TestRenlerioDatabaseResult rslt;

            // The server is tested first, without the database, so a bad server name is reported
            // apart from a missing or unreachable database.
            if (TestServerConnectivity(credentials.GetServerCredentials()))
            {
                if (TestDatabaseConnectivity(credentials))
                {
                    // Only reached once a database connection has succeeded, so an exception here
                    // means the query failed rather than the login.
                    rslt = IsRenlerioDatabase(credentials) ?
                        TestRenlerioDatabaseResult.ValidDatabase :
                        TestRenlerioDatabaseResult.InvalidDatabase;
                }
                else
                    rslt = TestRenlerioDatabaseResult.UnableToConnectToDatabase;
            }
            else
                rslt = TestRenlerioDatabaseResult.UnableToConnectToServer;

            return rslt;
        }

        /// <summary>
        /// Determines whether a database exists on the specified database server.
        /// </summary>
        /// <param name="credentials">The credentials to use when logging in.</param>
        /// <returns>True if the database exists on the server; false otherwise.</returns>
        public static bool DatabaseExists(ServerCredentials credentials, string dbName)
        {
            // The name is passed as a parameter and compared by the server, so any row at all
            // means the database exists.
            using (var cm = new DataCommand("SELECT [name] FROM sys.databases WHERE [name] = @dbName"))
            {
                cm.Credentials = credentials;
                cm.AddParameter("@dbName", DataType.SysName).Value = dbName;

                using (SqlDataReader dr = Data.GetDataReader(cm))
                {
                    if (dr.Read())
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns whether the passed sql instance refers to an Azure DB server.
        /// </summary>
        /// <param name="sqlInstance">The target SQL instance.</param>
        /// <returns>
        /// True if the passed sql instance refers to an Azure DB server;
        /// false otherwise.
        /// </returns>
        public static bool IsAzureDbServer(string sqlInstance)
        {
            if (string.IsNullOrWhiteSpace(sqlInstance))
                return false;

            // Matches only a whole host ending in .database.windows.net, with surrounding white
            // space allowed; a port, instance suffix or extra text makes it fail.
            var azureRegex = new Regex(
                "^\\s*(\\S+\\.database\\.windows\\.net)\\s*$",
                RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);

            return azureRegex.Match(sqlInstance).Success;
        }

        /// <summary>
        /// Returns whether the passed credentials refer to an Azure DB server.
        /// </summary>
        /// <param name="creds">The target credentials.</param>
        /// <returns>
        /// True if the passed credentials refer to an Azure DB server;
        /// false otherwise.
        /// </returns>
        public static bool IsAzureDbServer(this DatabaseCredentials creds)
        {
            return IsAzureDbServer(creds.Server);
        }

        /// <summary>
        /// Returns whether the passed credentials refer to an Azure DB server.
        /// </summary>
        /// <param name="creds">The target credentials.</param>
        /// <returns>
        /// True if the passed credentials refer to an Azure DB server;
        /// false otherwise.
        /// </returns>
        public static bool IsAzureDbServer(this ServerCredentials creds)
        {
            return IsAzureDbServer(creds.Server);
        }

        /// <summary>
        /// Returns whether the passed sql instance refers to a local DB server.
        /// </summary>
        /// <param name="sqlInstance">The target SQL instance.</param>
        /// <returns>
        /// True if the passed sql instance refers to a local DB server; false
        /// otherwise.
        /// </returns>
        public static bool IsLocalDbServer(string sqlInstance)
        {
            // Anchored only at the start, so "localhost\SQLEXPRESS" and ".\INST" match, but so
            // does any name that begins with a dot or with "localhost". A null instance throws.
            var localDbRegex = new Regex(
                "^(\\(local\\)|\\." +
                "|127\\.0\\.0\\.1|localhost)",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            return localDbRegex.IsMatch(sqlInstance);
        }

        /// <summary>
        /// Returns the passed sql instance, with the local database host substituted
        /// by the passed substitute server name.
        /// </summary>
        /// <param name="sqlInstance">The target SQL instance.</param>
        /// <param name="substituteServerName">The server name that will be substituted
        /// for any hosts that start with (local), ., 127.0.0.1, or localhost.</param>
        /// <returns>
        /// The passed sql instance, with the local database host substituted
        /// by the passed substitute server name.
        /// </returns>
        public static string SubstituteLocalDbServer(
            string sqlInstance, string substituteServerName)
        {
            // Only the leading local host part is replaced and the rest is kept; for example
            // "(local)\SQL01" with "HOST" gives "HOST\SQL01".
            var localDbRegex = new Regex(
                "^(?'SERVER'\\(local\\)|\\." +
                "|127\\.0\\.0\\.1|localhost)" +
                "(?'OTHER'.*)",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            return localDbRegex.Replace(
                sqlInstance,
                m => substituteServerName + m.Groups["OTHER"].Value);
        }

        /// <summary>
        /// Returns the machine name on which the SQL instance server runs.
        /// </summary>
        /// <param name="sqlInstance">The SQL instance.</param>
        /// <returns>
        /// The machine name on which the SQL instance server runs.
        /// </returns>
        /// <remarks>
        /// Multiple instances of SQL could be running on one machine. This method
        /// simply trims any \SQLInstanceName from the given instance name.
        /// </remarks>
        public static string ExtractServerMachineName(string sqlInstance)
        {
            // Takes everything before the first backslash; for example "DBHOST\INST" gives
            // "DBHOST". A string that starts with a backslash does not match and is returned
            // unchanged.
            var serverRegex = new Regex(
                "^(?'SERVER'[^\\\\]+)\\\\?",
                RegexOptions.IgnoreCase |
                    RegexOptions.ExplicitCapture | RegexOptions.Singleline);

            var m = serverRegex.Match(sqlInstance);

            if (!m.Success)
                return sqlInstance;

            return m.Groups["SERVER"].Value;
        }

        /// <summary>
        /// Returns the operating system version on which the SQL server is running.
        /// </summary>
        /// <param name="credentials">The server credentials.</param>
        /// <param name="form">The form to return.</param>
        /// <returns>The operating system version on which the SQL server is running.</returns>
        /// <remarks>
        /// No connection to the database is required to ascertain the version of SQL.
        /// </remarks>
        public static string GetOperatingSystemVersion(
            ServerCredentials credentials, OSVersionForm form)
        {
            try
            {
                // get the database version
                string versionString;
                using (var cm = new DataCommand("SELECT @@VERSION"))
                {
                    cm.Credentials = credentials;
                    versionString = Data.GetValue<string>(cm).Trim();
                }

                // The lazy "Windows.+?" stops at the first dotted number after "Windows", and the
                // match must run to the end of the string through a "<" or "(" after white space.
                // FULL is the whole tail, SHORT is the text up to the number, and NUMBER is only
                // the number, such as "6.3".
                const string versionRegexFmt = 
                    "(?'FULL'" +
                        "(?'SHORT'" +
                            "Windows.+?" +
                            "(?'NUMBER'\\d+\\.\\d+)" +
                        ")" +
                        "\\s+" +
                        "(\\<|\\().+" +
                    ")$";
                var versionRegex = new Regex(
                    versionRegexFmt,
                    RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
                var m = versionRegex.Match(versionString);

                // Thrown only to reach the catch below, which logs the message and returns null.
                if (!m.Success)
                    throw new ArgumentException(
                        "Unable to determine operating system from @@version string:\r\n\r\n" +
                        versionString);

                switch (form)
                {
                    case OSVersionForm.Full:
                        return m.Groups["FULL"].Value;
                    case OSVersionForm.Short:
                        return m.Groups["SHORT"].Value;
                    case OSVersionForm.Number:
                    // Any value outside the enum falls back to the number form.
                    default:
                        return m.Groups["NUMBER"].Value;
                }
            }
            catch (Exception exc)
            {
                Log.Write(string.Format(
                    "An error occurred retrieving the database operating system version: {0}",
                    exc.Message));
                return null;
            }
        }

        /// <summary>
        /// Returns the version of SQL Server to which the connection has connected.
        /// </summary>
        /// <param name="credentials">The server credentials.</param>
        public static int GetServerVersion(ServerCredentials credentials)
        {
            // Keeps the text before the first dot of ProductVersion; for example "13.0.5026.0"
            // gives 13. The caller then gets that major number or 0 on any error.
            const string cmd =
                "DECLARE @ver nvarchar(128); " +
                "SET @ver = CAST(SERVERPROPERTY('ProductVersion') AS nvarchar); " +
                "SET @ver = SUBSTRING(@ver, 1, CHARINDEX('.', @ver) - 1); " +
                "SELECT CAST(@ver AS int)";

            try
            {
                using (var cm = new DataCommand(cmd))
                {
                    cm.Credentials = credentials;
                    var result = Data.GetValue<int>(cm);
                    return result;
                }
            }
            catch (Exception exc)
            {
                Log.Write(string.Format(
                    "An error occurred retrieving the database server version: {0}",
                    exc.Message));
                return 0;
            }
        }

        /// <summary>
        /// Negative input maps to "(unknown)", 1 to 5 map to "pre-6.0", and anything above 13 maps
        /// to "post-2016". Zero and unmapped values also give "(unknown)".
        /// </summary>
        public static string GetSqlServerVersionString(int sqlServerVersion)
        {
            string version;

            // The checks must stay in this order, because the last one is a lookup that would miss
            // the range keys 1 and -1.
            if (sqlServerVersion < 0) version = _sqlServerVersionStrings[0];
            else if (sqlServerVersion > 0 && sqlServerVersion < 6) version = _sqlServerVersionStrings[1];
            else if (sqlServerVersion > 13) version = _sqlServerVersionStrings[-1];
            else if (!_sqlServerVersionStrings.TryGetValue(sqlServerVersion, out version)) version = null;

            return version ?? _sqlServerVersionStrings[0];
        }

        /// <summary>
        /// Returns -1 for null or for any label not listed. The cases are exact, case-sensitive
        /// string matches.
        /// </summary>
        public static int GetSqlServerVersion(string version)
        {
            int sqlServer = -1;

            if (version != null)
            {
                switch (version)
                {
                    case "6.5": sqlServer = 6; break;
                    case "7":
                    case "7.0": sqlServer = 7; break;
                    case "2000": sqlServer = 8; break;
                    case "2005": sqlServer = 9; break;
                    case "2008": sqlServer = 10; break;
                    case "2012": sqlServer = 11; break;
                    case "2014": sqlServer = 12; break;
                    case "2016": sqlServer = 13; break;
                }
            }

            return sqlServer;
        }

        /// <summary>
        /// Attempts to get the database version.
        /// </summary>
        /// <returns>The database version or null if it could not be determined.</returns>
        public static string GetDatabaseVersion()
        {
            try
            {
                using (var cm = new DataCommand(
                    "CP_GetCurrentVersion", CommandType.StoredProcedure))
                {
                    // Null credentials are passed to DataCommand, so the connection it uses in
                    // that case decides which database is read.
                    cm.Credentials = null;
                    return Data.GetValue<string>(
                        cm, string.Empty);
                }
            }
            catch (Exception exc)
            {
                Log.WriteException(exc, "Error detecting database version.");
                return null;
            }
        }

        /// <summary>
        /// Attempts to get the database version.
        /// </summary>
        /// <param name="credentials">The database credentials.</param>
        /// <returns>The database version or null if it could not be determined.</returns>
        public static string GetDatabaseVersion(
            DatabaseCredentials credentials)
        {
            if (credentials == null)
                throw new ArgumentNullException(
                    "credentials", "Invalid database credentials provided.");

            try
            {
                // This exact, case-sensitive name selects a different stored procedure; every
                // other database uses the CP_ one.
                bool isConfig =
                    credentials.Database == "Renlerio_CONFIG";

                using (var cm = new DataCommand(
                        isConfig ? "GetCurrentVersion" : "CP_GetCurrentVersion",
                        CommandType.StoredProcedure))
                {
                    cm.Credentials = credentials;
                    return Data.GetValue<string>(
                        cm, string.Empty);
                }
            }
            catch (Exception exc)
            {
                Log.WriteException(exc,
                    string.Format(
                        "Error detecting database version.\r\nServer:   {0}" +
                        "\r\nDatabase: {1}\r\nIntegrated Security: {2}",
                        credentials.Server, credentials.Database,
                        credentials.IntegratedSecurity));
                return null;
            }
        }

        /// <summary>
        /// Returns the collation for a given database.
        /// </summary>
        /// <param name="credentials">The database credentials.</param>
        /// <returns>The database collation.</returns>
        public static string GetDatabaseCollation(DatabaseCredentials credentials)
        {
            // Checked outside the try, so a missing name throws instead of falling back to the
            // server collation.
            if (string.IsNullOrEmpty(credentials.Database))
                throw new ArgumentException("A database must be specified to retrieve the " +
                                            "database property: Collation.");

            try
            {
                const string cmd =
                    "SELECT CONVERT(NVARCHAR(128), DATABASEPROPERTYEX(@dbName, 'Collation'))";

                using (var cm = new DataCommand(cmd))
                {
                    // DATABASEPROPERTYEX returns NULL for a database it cannot see, and that is
                    // passed to Data.GetValue with an empty-string default.
                    cm.AddParameter("@dbName", DataType.SysName).Value = credentials.Database;
                    cm.Credentials = credentials;
                    return Data.GetValue<string>(cm, string.Empty);
                }
            }
            catch
            {
                // If we cannot determine the collation for the database, try to retrieve a collation on the server.
                return GetDefaultCollation(credentials.GetServerCredentials());
            }
        }

        /// <summary>
        /// Returns the collation for a given database server.
        /// </summary>
        /// <param name="credentials">The server credentials.</param>
        /// <returns>The database server collation.</returns>
        public static string GetDefaultCollation(ServerCredentials credentials)
        {
            try
            {
                using (var cm = new DataCommand(
                    "SELECT CONVERT(NVARCHAR(128), SERVERPROPERTY('collation'))"))
                {
                    cm.Credentials = credentials;
                    return Data.GetValue<string>(cm, string.Empty);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns an array of possible collations for a given database server.
        /// </summary>
        /// <param name="credentials">The server credentials.</param>
        /// <returns>An array of possible collations for the server.</returns>
        /// <remarks>
        /// This method is utilized to populate the Collation drop down list for a new
        /// database.
        /// </remarks>
        public static CollationInfo[] GetServerCollations(ServerCredentials credentials)
        {
            try
            {
                List<CollationInfo> collations = new List<CollationInfo>();
                using (var cm = new DataCommand(
                    "SELECT [name], [description] FROM ::fn_helpcollations()"))
                {
                    cm.Credentials = credentials;

                    using (SqlDataReader dr = Data.GetDataReader(cm))
                    {
                        while (dr.Read())
                            collations.Add(new CollationInfo(dr.GetString(0), dr.GetString(1)));
                    }
                }

                return collations.ToArray();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the default database directory for the given server.
        /// </summary>
        /// <param name="credentials">The database server credentials.</param>
        /// <returns>The default database directory for the given server.</returns>
        public static string GetDefaultDatabaseDirectory(ServerCredentials credentials)
        {
            string path = getUserSpecSqlPath(credentials, "DefaultData");
            if (!string.IsNullOrEmpty(path))
                return path;

            // if no custom user path is configured for the server, return the system default
            return getSystemSqlPath(credentials, "DATA");
        }

        /// <summary>
        /// Returns the default log directory for the given server.
        /// </summary>
        /// <param name="credentials">The database server credentials.</param>
        /// <returns>The default log directory for the given server.</returns>
        public static string GetDefaultLogDirectory(ServerCredentials credentials)
        {
            string path = getUserSpecSqlPath(credentials, "DefaultLog");
            if (!string.IsNullOrEmpty(path))
                return path;

            // if no custom user path is configured for the server, return the system default
            return getSystemSqlPath(credentials, "DATA");
        }

        /// <summary>
        /// Returns the specified user configured SQL path from the registry.
        /// </summary>
        /// <param name="credentials">The SQL server credentials.</param>
        /// <param name="variableName">The name of the variable to read from the registry.</param>
        /// <returns>The specified user configured SQL path.</returns>
        private static string getUserSpecSqlPath(
            ServerCredentials credentials, string variableName)
        {
            string path = null;

            try
            {
                // xp_instance_regread resolves the key for the connected instance, and its result
                // row holds the value name in column 0 and the data in column 1.
                const string cmd =
                    "EXEC xp_instance_regread 'HKEY_LOCAL_MACHINE', " +
                                            "'SOFTWARE\\Microsoft\\MSSQLServer\\MSSQLServer', @variableName";

                using (var cm = new DataCommand(cmd))
                {
                    cm.AddParameter("@variableName", DataType.SysName).Value = variableName;
                    cm.Credentials = credentials;

                    using (SqlDataReader dr = Data.GetDataReader(cm))
                    {
                        if (dr.Read())
                            path = dr.GetString(1);
                    }
                }
            }
            catch { }

            return path;
        }

        /// <summary>
        /// Reads the specified subdirectory from the SQL Server data root directory
        /// </summary>
        /// <param name="credentials">The SQL Server database server credentials.</param>
        /// <param name="defaultSubDirectory">The subdirectory of SQL Server to return.</param>
        /// <returns>The specified subdirectory of the SQL Server data root directory.</returns>
        private static string getSystemSqlPath(
            ServerCredentials credentials, string defaultSubDirectory)
        {
            string path = null;

            try
            {
                const string VarName = "SQLDataRoot";
                using (var cm = new DataCommand(
                    @"EXEC xp_instance_regread N'HKEY_LOCAL_MACHINE'," +
                    @" N'SOFTWARE\Microsoft\MSSQLServer\Setup', N'" +
                    VarName + @"'"))
                {
                    cm.Credentials = credentials;

                    using (SqlDataReader dr = Data.GetDataReader(cm))
                    {
                        if (dr.Read())
                        {
                            path = dr.GetString(1);
                            // An empty root is returned as an empty string, not combined with the
                            // subdirectory.
                            if (path.Length > 0)
                                path = Path.Combine(path, defaultSubDirectory);
                        }
                    }
                }
            }
            catch { }

            return path;
        }

        /// <summary>
        /// Returns the list of databases on the specified database server.
        /// </summary>
        /// <param name="credentials">The database server credentials.</param>
        /// <returns>The list of databases on the specified database server.</returns>
        public static IEnumerable<string> GetDatabaseList(ServerCredentials credentials)
        {
            // Because this method is an iterator, the check does not run until enumeration begins,
            // and the command and reader stay open for as long as the caller keeps enumerating.
            if (!credentials.IsValid)
                throw new ArgumentException("Please provide valid credentials.");

            const string cmd = "SELECT [name] FROM sys.databases ORDER BY [name]";

            using (var cm = new DataCommand(cmd))
            {
                cm.Credentials = credentials;

                using (SqlDataReader dr = Data.GetDataReader(cm))
                {
                    while (dr.Read())
                        yield return dr.GetString(0);
                }
            }
        }

        /// <summary>
        /// Returns the list of Renlerio databases on the specified database server.
        /// </summary>
        /// <param name="credentials">The database server credentials.</param>
        /// <returns>The list of Renlerio databases on the specified database server.</returns>
        public static IEnumerable<string> GetRenlerioDatabaseList(ServerCredentials credentials)
        {
            if (!credentials.IsValid)
                throw new ArgumentException("Please provide valid database credentials.");

            // One clone is reused for every candidate, so this method never changes the caller's
            // credentials.
            DatabaseCredentials testCreds = new DatabaseCredentials(credentials.Clone());

            // The list reader stays open while each candidate is tested on another connection.
            foreach (string dbName in GetDatabaseList(credentials))
            {
                if (!IsSystemDatabase(dbName))
                {
                    bool isRenlerioDb = false;

                    try
                    {
                        testCreds.Database = dbName;
                        isRenlerioDb = IsRenlerioDatabase(testCreds);
                    }
                    catch (Exception) { /* Not an Renlerio database. */ }

                    if (isRenlerioDb)
                        yield return dbName;
                }
            }
        }
        #endregion


        #region Private methods

        /// <summary>
        /// Try to connect to the database server and a database if specified.
        /// </summary>
        /// <param name="credentials">The credentials to use when logging in.</param>
        /// <param name="failureMessage">An error message if the connection test fails.</param>
        /// <returns>True if the connection succeeds; false otherwise.</returns>
        private static bool testConnectivity(
            IDataCredentials credentials, out string failureMessage)
        {
            SqlConnection cn = null;

            try
            {
                // Only SqlException is caught; any other failure while acquiring the connection
                // reaches the caller.
                cn = DataConnection.Acquire(
                    credentials.GetConnectionString(), credentials.RevertUser);

                failureMessage = null;

                return true;
            }
            catch (SqlException exc)
            {
                failureMessage = exc.Message;
                return false;
            }
            finally
            {
                if (cn != null)
                    cn.Dispose();
            }
        }

        /// <summary>
        /// Determines whether the specified database name is that of a system database.
        /// </summary>
        /// <param name="databaseName">The database name to check.</param>
        /// <returns>
        /// True if the specified database name indicates a system database;
        /// false otherwise.
        /// </returns>
        /// <remarks>System databases include 'master', 'model', 'msdb', and 'tempdb'.</remarks>
        public static bool IsSystemDatabase(string databaseName)
        {
            // AreEqual's comparison rules come from the Utility extension; a null name depends on
            // how that extension handles it.
            return 
                databaseName.AreEqual("master") ||
                databaseName.AreEqual("model") ||
                databaseName.AreEqual("msdb") ||
                databaseName.AreEqual("tempdb");
        }

        /// <summary>
        /// Determines whether the specified database credentials indicate an Renlerio database.
        /// </summary>
        /// <param name="credentials">The database credentials.</param>
        /// <returns>True if the current database is an Renlerio databases; false otherwise.</returns>
        public static bool IsRenlerioDatabase(DatabaseCredentials credentials)
        {
            // The configuration database is accepted by name alone, without any query.
            if ("Renlerio_CONFIG".AreEqual(credentials.Database))
                return true;

            using (var cm = new DataCommand(
                "SELECT [name] FROM sys.tables WHERE [name] = @tableName"))
            {
                cm.AddParameter("@tableName", DataType.SysName).Value =
                    "CT_Renlerio";

                cm.Credentials = credentials;

                // The query runs inside the target database, so it sees only that database's
                // tables.
                return Data.GetValue<string>(cm, null) != null;
            }
        }

        /// <summary>
        /// Determines whether the specified database credentials indicate a design center database.
        /// </summary>
        /// <param name="credentials">The database credentials.</param>
        /// <returns>True if the current database is a design center database; false otherwise.</returns>
        public static bool IsDesignCenterDatabase(this DatabaseCredentials credentials)
        {
            var cnStr = credentials.GetConnectionString();
            // The connection string is built once and captured for the factory.
            return checkIsDC(
                () => new SqlConnection(cnStr),
                (commandText, cn) => new SqlCommand(commandText, (SqlConnection)cn));
        }

        /// <summary>
        /// Determines whether the specified database connection string indicates
        /// a design center database.
        /// </summary>
        /// <param name="connectionString">The database connection string.</param>
        /// <returns>
        /// True if the connection string is to a design center database; false otherwise.
        /// </returns>
        public static bool IsDesignCenterDatabase(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                return false;

            // Access files are checked through MpcQuery and never through checkIsDC.
            if (IsAccessDbConnectionString(connectionString))
            {
                using (var defn = MpcQuery.Create(connectionString))
                {
                    return defn.IsDesignCenterDb();
                }
            }

            // SQLOLEDB strings need OleDb classes, because SqlConnection rejects the Provider
            // keyword.
            if (connectionString.IndexOf("Provider=SQLOLEDB;", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                return checkIsDC(
                    () => new OleDbConnection(connectionString),
                    (commandText, cn) => new OleDbCommand(commandText, (OleDbConnection)cn));
            }
            return
                checkIsDC(
                    () => new SqlConnection(connectionString),
                    (commandText, cn) => new SqlCommand(commandText, (SqlConnection)cn));
        }

        /// <summary>
        /// Determines whether the specified connection string is an Access DB connection string.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>
        /// True if the specified connection string is an Access DB connection string;
        /// false otherwise.
        /// </returns>
        public static bool IsAccessDbConnectionString(string connectionString)
        {
            return IsConnectionString(connectionString) &&
                connectionString.IndexOf(".mdb", StringComparison.InvariantCultureIgnoreCase) > 0;
        }

        /// <summary>
        /// Determines whether the specified string contains a connection string.
        /// </summary>
        /// <param name="s">The string to examine.</param>
        /// <returns>
        /// True if the specified string contains a connection string; false otherwise.
        /// </returns>
        public static bool IsConnectionString(string s)
        {
            return s != null && s.IndexOf(
                "Provider=", StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Determines whether the specified string is a file path to an Access DB.
        /// </summary>
        /// <param name="s">The string to examine.</param>
        /// <returns>
        /// True if the specified string is a file path to an Access DB; false otherwise.
        /// </returns>
        public static bool IsAccessDbFilePath(string s)
        {
            try
            {
                // GetDirectoryName and GetFileName throw on illegal path characters, which the
                // catch turns into false, and a null string also ends in false. The StartsWith and
                // EndsWith checks with them hold for any well-formed path.
                return
                    s.EndsWith(".mdb", StringComparison.InvariantCultureIgnoreCase) &&
                    s.StartsWith(Path.GetDirectoryName(s) ?? "") &&
                    s.EndsWith(Path.GetFileName(s));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Verifies whether it is valid to specify a given collation for specified SQL Server.
        /// </summary>
        /// <param name="credentials">The database server credentials.</param>
        /// <param name="collation">The proposed database collation.</param>
        /// <returns>True if the given collation is valid for the database server; false otherwise.</returns>
        public static bool IsCollationValidForDbServer(ServerCredentials credentials, string collation)
        {
            try
            {
                // The COLLATE clause makes the name comparison case- and accent-insensitive,
                // whatever the server's own collation is.
                using (var cm = new DataCommand(
                    "SELECT COUNT([name]) " +
                        "FROM ::fn_helpcollations() " +
                        "WHERE [name] = @collationName " +
                            "COLLATE SQL_Latin1_General_CP1_CI_AS"))
                {
                    cm.AddParameter("@collationName", DataType.SysName).Value = collation;
                    cm.Credentials = credentials;
                    return Data.GetValue<int>(cm, 0) > 0;
                }
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Makes a connection string given a string to an Access database.
        /// </summary>
        /// <param name="accessDbFilePath">The path to an Access DB.</param>
        /// <returns>A connection string to connect to the specified database.</returns>
        public static string GetAccessDbConnectionString(string accessDbFilePath)
        {
            // The path is inserted as it is, with no quoting, so a path that contains ";" breaks
            // the string.
            return string.Format(AccessDbCnStrFmt, accessDbFilePath);
        }

        /// <summary>
        /// Extracts the contents of a 'Data Source' connection string attribute.
        /// </summary>
        /// <param name="connectionString">The connection string to parse.</param>
        /// <param name="folderOnly">For SQL connection strings, this flag specifies
        /// whether to return only the folder path. For Access connection strings,
        /// this flag specifies whether to return the database path without extension.</param>
        /// <returns>The 'Data Source' connection string attribute extracted
        /// from the specified connection string.</returns>
        public static string ExtractDataSource(string connectionString, bool folderOnly = false)
        {
            string dataSource = string.Empty;

            if (connectionString != null)
            {
                try
                {
                    // Takes the first "Data Source=" in the string, matched without regard to
                    // case. The value stops at ";" and may be empty.
                    Match m = _cnStrDataSourceRe.Match(connectionString);

                    string dataSrc = m.Groups["VALUE"].Value;
                    // The folder form uses GetDirectoryName, which can return null for a root
                    // path, and that null is returned instead of an empty string.
                    if (m.Success && !string.IsNullOrEmpty(dataSrc))
                        dataSource = folderOnly ? Path.GetDirectoryName(dataSrc) : dataSrc;
                }
                catch (Exception) { /* Swallow malformed connection string exceptions. */ }
            }

            return dataSource;
        }

        /// <summary>
        /// Extracts the contents of an 'Initial Catalog' connection string attribute.
        /// </summary>
        /// <param name="connectionString">The connection string to parse.</param>
        /// <returns>The 'Initial Catalog' connection string attibute.</returns>
        public static string ExtractInitialCatalog(string connectionString)
        {
            string initialCatalog = string.Empty;

            if (connectionString != null)
            {
                try
                {
                    Match m = _cnStrInitialCatalogRe.Match(connectionString);
                    if (m.Success)
                        initialCatalog = m.Groups["VALUE"].Value;
                }
                catch (Exception) { /* Swallow malformed connection string exceptions. */ }
            }

            return initialCatalog;
        }

        /// <summary>
        /// Extracts the contents of a 'User ID' connection string attribute.
        /// </summary>
        /// <param name="connectionString">The connection string to parse.</param>
        /// <returns>The 'User ID' connection string attibute.</returns>
        public static string ExtractUserName(string connectionString)
        {
            string userName = string.Empty;

            if (connectionString != null)
            {
                try
                {
                    Match m = _cnStrUserNameRe.Match(connectionString);
                    if (m.Success)
                        userName = m.Groups["VALUE"].Value;
                }
                catch (Exception) { /* Swallow malformed connection string exceptions. */ }
            }

            return userName;
        }

        /// <summary>
        /// Extracts the contents of a 'Password' connection string attribute.
        /// </summary>
        /// <param name="connectionString">The connection string to parse.</param>
        /// <returns>The 'Password' connection string attibute.</returns>
        public static string ExtractPassword(string connectionString)
        {
            string password = string.Empty;
            if (connectionString != null)
            {
                try
                {
                    Match m = _cnStrPasswordRe.Match(connectionString);
                    if (m.Success)
                        password = m.Groups["VALUE"].Value;
                }
                catch (Exception) { /* Swallow malformed connection string exceptions. */ }
            }

            return password;
        }

        /// <summary>
        /// Extracts the contents of an 'MinPoolSize' connection string attribute.
        /// </summary>
        /// <param name="connectionString">The connection string to parse.</param>
        /// <returns>The 'MinPoolSize' connection string attibute.</returns>
        public static int ExtractMinPoolSize(string connectionString)
        {
            string minPoolSize = string.Empty;

            if (connectionString != null)
            {
                try
                {
                    Match m = _cnStrMinPoolSizeRe.Match(connectionString);
                    if (m.Success)
                        minPoolSize = m.Groups["VALUE"].Value;
                }
                catch (Exception) { /* Swallow malformed connection string exceptions. */ }
            }

            // A value that is not a number makes Int32.Parse throw, outside the try; a missing
            // setting gives -1.
            if (!string.IsNullOrWhiteSpace(minPoolSize))
                return Int32.Parse(minPoolSize);

            return -1;
        }

        /// <summary>
        /// Extracts the contents of an 'MaxPoolSize' connection string attribute.
        /// </summary>
        /// <param name="connectionString">The connection string to parse.</param>
        /// <returns>The 'MaxPoolSize' connection string attibute.</returns>
        public static int ExtractMaxPoolSize(string connectionString)
        {
            string maxPoolSize = string.Empty;

            if (connectionString != null)
            {
                try
                {
                    Match m = _cnStrMaxPoolSizeRe.Match(connectionString);
                    if (m.Success)
                        maxPoolSize = m.Groups["VALUE"].Value;
                }
                catch (Exception) { /* Swallow malformed connection string exceptions. */ }
            }

            if (!string.IsNullOrWhiteSpace(maxPoolSize))
                return Int32.Parse(maxPoolSize);

            return -1;
        }

        /// <summary>
        /// Given a connection string, attempts to extract the publish set from it.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>The publish set name extracted from the connection string.</returns>
        public static string ExtractPublishSetName(string connectionString)
        {
            string publishSet = null;

            if (connectionString != null)
            {
                bool isAccess = IsAccessDbConnectionString(connectionString);
                // Access strings carry the set name in the file name from Data Source, and SQL
                // strings carry it in Initial Catalog. For example "C:\x\Sales.mdb" gives "Sales".
                Regex cnStrRe = isAccess ? _cnStrDataSourceRe : _cnStrInitialCatalogRe;

                try
                {
                    Match m = cnStrRe.Match(connectionString);
                    string catalog = m.Groups["VALUE"].Value;
                    if (m.Success && !string.IsNullOrEmpty(catalog))
                        publishSet = isAccess ? Path.GetFileNameWithoutExtension(catalog) : catalog;
                }
                catch (Exception) { /* Swallow malformed connection string exceptions. */ }
            }

            return publishSet;
        }
        #endregion


        #region Private utility methods

        /// <summary>
        /// A database counts as a Design Center database only when CT_PublishSet has exactly one
        /// row and that row's ID is 0. Any error, including a missing table, gives false.
        /// </summary>
        private static bool checkIsDC(
            Func<IDbConnection> getCn, Func<string, IDbConnection, IDbCommand> getCm)
        {
            var isDC = false;

            IDbConnection cn = null;
            IDbCommand cm = null;
            IDataReader dr = null;
            try
            {
                cn = getCn();
                cn.Open();
                cm = getCm("SELECT PublishSetID FROM CT_PublishSet", cn);
                // CloseConnection makes closing the reader close the connection as well; cn is
                // still disposed in finally.
                dr = cm.ExecuteReader(CommandBehavior.CloseConnection);
                List<int> ids = new List<int>();
                while (dr.Read())
                    ids.Add(dr.GetInt32(0));
                isDC = ids.Count == 1 && ids[0] == 0;
            }
            catch (Exception)
            {
                /* Not a database, or not a Design Center database. */
            }
            finally
            {
                if (dr != null) dr.Close();
                if (cm != null) cm.Dispose();
                if (cn != null) cn.Dispose();
            }

            return isDC;
        }

        #endregion


        #region Private fields

        private const string AccessDbCnStrFmt =
            "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Persist Security Info=False;";

        private const string LocalDbServerSpec =
            "\\(local\\)"
            + "|\\.|127\\.0\\.0\\.1|localhost";

        private static readonly Regex _cnStrDataSourceRe =
            new Regex("Data Source=(?'VALUE'[^;]*);?",
                RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        private static readonly Regex _cnStrInitialCatalogRe =
            new Regex("Initial Catalog=(?'VALUE'[^;]*);?",
                RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        private static readonly Regex _cnStrUserNameRe =
            new Regex("(User ID=(?'VALUE'[^;]*)|Integrated Security=(?'VALUE'SSPI));?",
                RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        private static readonly Regex _cnStrPasswordRe =
            new Regex("Password=(?'VALUE'[^;]*);?", RegexOptions.IgnoreCase |
                RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        private static readonly Regex _cnStrMinPoolSizeRe =
            new Regex("Min Pool Size=(?'VALUE'[^;]*);?", RegexOptions.IgnoreCase |
                RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        private static readonly Regex _cnStrMaxPoolSizeRe =
            new Regex("Max Pool Size=(?'VALUE'[^;]*);?", RegexOptions.IgnoreCase |
                RegexOptions.ExplicitCapture | RegexOptions.Singleline);

        public enum OSVersionForm { Full, Short, Number }
        /// <summary>
        /// Major version 9 corresponds to SQL Server 2005 in the table below.
        /// </summary>
        public const int MinSqlServerVersion = 9;
        /// <summary>
        /// Keys 1 and -1 are range buckets used by GetSqlServerVersionString and are not real major
        /// versions.
        /// </summary>
        private static readonly Dictionary<int, string> _sqlServerVersionStrings =
            new Dictionary<int, string>
            {
                { 0, "(unknown)" },
                { 1, "SQL Server pre-6.0" },
                { 6, "SQL Server 6.0/6.5" },
                { 7, "SQL Server 7" },
                { 8, "SQL Server 2000" },
                { 9, "SQL Server 2005" },
                { 10, "SQL Server 2008" },
                { 11, "SQL Server 2012" },
                { 12, "SQL Server 2014" },
                { 13, "SQL Server 2016" },
                { -1, "SQL Server post-2016" }
            };
        #endregion
    }
}
