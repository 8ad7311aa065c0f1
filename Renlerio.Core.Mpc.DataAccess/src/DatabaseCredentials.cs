/*
 * Pairs a ServerCredentials object with a database name. Server, user, password and the security
 * flags all read from or write through to that inner object. GetConnectionString asks the inner
 * object for a builder, adds the database and renders the result. GetServerConnectionString leaves
 * the database out. FromConnectionString goes the other way and parses a connection string into a
 * new instance. Clone wraps the inner object's Clone result, so the copy does not hold the same
 * inner reference.
 */
using System;
using System.Collections.Generic;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.Core.Mpc.DataAccess.Utility;

namespace Renlerio.Core.Mpc.DataAccess
{
    [Serializable]
    public sealed class DatabaseCredentials : IDataCredentials, IComparable, ICloneable, IDiagnosticOutputable
    {
        /// <summary>
        /// Empty is a single shared instance. Its Server, UserName and Password setters write into
        /// its inner credentials and Database is a public field, so any change made through Empty
        /// is seen by every user of it.
        /// </summary>
        public static DatabaseCredentials Empty { get; } = new DatabaseCredentials();

        private readonly ServerCredentials _serverCredentials;

        /// <summary>
        /// Passes "SSPI" in the user name position, with null server, database and password.
        /// </summary>
        public DatabaseCredentials()
            : this(null, null, "SSPI", null)
        { }
        /// <summary>
        /// Pool sizes default to -1, the same fallback FromConnectionString uses when a pool key is
        /// missing or is not an integer.
        /// </summary>
        public DatabaseCredentials(string server, string database, string userName, string password, int minPoolSize = -1, int maxPoolSize = -1)
        {
            _serverCredentials = new ServerCredentials(server, userName, password, minPoolSize, maxPoolSize);
            Database = database;
        }
        public DatabaseCredentials(ServerCredentials serverCredentials)
            : this(serverCredentials, null)
        { }
        /// <summary>
        /// Keeps the given ServerCredentials reference as is, so the caller and this instance share
        /// it and its setters affect both.
        /// </summary>
        public DatabaseCredentials(ServerCredentials serverCredentials, string database)
        {
            _serverCredentials = serverCredentials;
            Database = database;
        }

        public bool IsValid { get { return _serverCredentials.IsValid; } }
        public bool IntegratedSecurity { get => _serverCredentials.IntegratedSecurity; }
        public bool ImpersonateUser { get => _serverCredentials.ImpersonateUser; }
        public bool RevertUser { get => _serverCredentials.RevertUser; }
        public ServerCredentials GetServerCredentials() => _serverCredentials.Clone();

        public string Server
        {
            get { return _serverCredentials.Server; }
            set { _serverCredentials.Server = value; }
        }
        public string UserName
        {
            get { return _serverCredentials.UserName; }
            set { _serverCredentials.UserName = value; }
        }
        public string Password
        {
            get { return _serverCredentials.Password; }
            set { _serverCredentials.Password = value; }
        }
        /// <summary>
        /// A public mutable field rather than a property; it is read by connection string building,
        /// comparison, display and Clone.
        /// </summary>
        public string Database;

        public string GetConnectionString()
        {
            return GetConnectionString(ConnectionPoolOption.Default);
        }

        /// <summary>
        /// Returns null when the inner credentials are not valid; otherwise the database name is
        /// applied to the builder before it is rendered.
        /// </summary>
        public string GetConnectionString(ConnectionPoolOption poolOption)
        {
            string connectionString = null;
            if (IsValid)
            {
                var builder = _serverCredentials.GetConnectionStringBuilder(poolOption);
                builder.Database = Database;
                connectionString = builder.GetConnectionString();
            }
            return connectionString;
        }

        public string GetServerConnectionString()
        {
            return _serverCredentials.GetConnectionString();
        }

        /// <summary>
        /// Compares server credentials first and uses the database name only to break ties, with
        /// culture-sensitive ordering where a null name sorts first. A non-DatabaseCredentials
        /// argument fails the cast. For the same server, "A" against "B" gives a negative result.
        /// </summary>
        public int CompareTo(object obj)
        {
            DatabaseCredentials other = (DatabaseCredentials)obj;
            int retval = _serverCredentials.CompareTo(other._serverCredentials);
            if (retval == 0 && !string.Equals(Database, other.Database))
                retval = string.Compare(Database, other.Database);
            return retval;
        }

        /// <summary>
        /// For example, server "(local)" with a null or empty Database gives "(local):(default)".
        /// </summary>
        public string GetDisplayString()
        {
            return string.Format("{0}:{1}", _serverCredentials.Server,
                string.IsNullOrEmpty(Database) ? "(default)" : Database);
        }

        /// <summary>
        /// Returns a user-readable string with the contents of the current instance, eg. "DatabaseCredentials: Server=(local); Database=MyDB; UserName=sa; Password=****; IntegratedSecurity=True".
        /// The password is always masked.
        /// </summary>
        /// <returns>string</returns>
        public string GetLogText()
        {
            return $"{{DatabaseCredentials: Server={_serverCredentials.Server}; Database={(string.IsNullOrEmpty(Database) ? "(default)" : Database)}; UserName={_serverCredentials.UserName}; Password=****; IntegratedSecurity={IntegratedSecurity}}}";
        }

        /// <summary>
        /// Only the password goes through SensitiveStringInfo; the prefix is written once, before
        /// the opening brace.
        /// </summary>
        public string ToDebugString(string linePrefix = "") => $"{linePrefix}{{Server: {Diag.StringInfo(Server)}; Database: {Diag.StringInfo(Database)}; UserName: {Diag.StringInfo(UserName)}; Password: {Diag.SensitiveStringInfo(Password)}; IntegratedSecurity: {IntegratedSecurity}}}";

        #region Conversion methods
        /// <summary>
        /// Parses a specified SQL connection string into a new instance of the DatabaseCredentials class.
        /// </summary>
        /// <param name="connectionString">A SQL connection string</param>
        /// <returns>New instance of the DatabaseCredentials class</returns>
        public static DatabaseCredentials FromConnectionString(string connectionString)
        {
            // Missing string keys become empty strings and missing pool sizes become -1. The user
            // name slot is filled from either "User ID" or "Integrated Security", whichever the
            // extraction utility finds, so it can hold an integrated security value instead of a
            // user.
            return new DatabaseCredentials(
                extractStr(connectionString, "Data Source", string.Empty),
                extractStr(connectionString, "Initial Catalog", string.Empty),
                extractStr(connectionString, new[] { "User ID", "Integrated Security" }, string.Empty),
                extractStr(connectionString, "Password", string.Empty),
                extractInt(connectionString, "Min Pool Size", -1),
                extractInt(connectionString, "Max Pool Size", -1));
        }

        private static string extractStr(string connectionString, string name, string defaultValue)
        {
            return extractStr(connectionString, name.ToEnumerable(), defaultValue);
        }

        /// <summary>
        /// The position returned by the utility is discarded; only the found value or the default
        /// matters.
        /// </summary>
        private static string extractStr(string connectionString, IEnumerable<string> names, string defaultValue)
        {
            string value;
            int at;
            return ConnectionUtil.TryExtractFromConnectionString(connectionString, names, out at, out value) ? value : defaultValue;
        }

        /// <summary>
        /// A key that is present but not an integer also yields the default, so "Max Pool Size=abc"
        /// gives -1.
        /// </summary>
        private static int extractInt(string connectionString, string name, int defaultValue)
        {
            string value;
            int result;
            return ConnectionUtil.TryExtractFromConnectionString(connectionString, name, out value) ?
                int.TryParse(value, out result) ? result : defaultValue : defaultValue;
        }
        #endregion Conversion methods

        #region ICloneable Members
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// The new instance gets the inner Clone result plus the same database name.
        /// </summary>
        public DatabaseCredentials Clone()
        {
            var serverCredentials = _serverCredentials.Clone();
            return new DatabaseCredentials(serverCredentials, Database);
        }
        #endregion
    }
}
