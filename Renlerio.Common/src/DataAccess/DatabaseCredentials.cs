/*
 * Describes a database connection as server settings plus a database name, and turns it into
 * connection strings for DataConnection. Server, user name, password, security flags and ordering
 * all come from the wrapped ServerCredentials. This class only adds the Database field and sets it
 * on the builder that ServerCredentials produces.
 */
using System;
using System.Diagnostics.Contracts;
using System.Security.Permissions;
using Renlerio.Common.Utility;

namespace Renlerio.Common.DataAccess
{
    [Serializable()]
    public sealed class DatabaseCredentials : IDataCredentials, IComparable, ICloneable
    {
        /// <summary>
        /// Reads and writes of Server, UserName and Password go straight through to this object.
        /// </summary>
        private readonly ServerCredentials _serverCredentials;
        /// <summary>
        /// Public and writable; a null or empty value prints as (default) in GetDisplayString and
        /// GetLogText.
        /// </summary>
        public string Database;

        /// <summary>
        /// Created once and returned by every Empty read, so all callers share it, and changes made
        /// through its setters are seen by all of them.
        /// </summary>
        private static readonly DatabaseCredentials _empty = new DatabaseCredentials();

        public DatabaseCredentials() : this(null, null, Data.SSPI, null) { }

        public DatabaseCredentials(
            string server,
            string database,
            string userName,
            string password,
            int minPoolSize = -1,
            int maxPoolSize = -1)
        {
            _serverCredentials = new ServerCredentials(server, userName, password, minPoolSize, maxPoolSize);
            Database = database;
        }

        public DatabaseCredentials(ServerCredentials serverCredentials) : this(serverCredentials, null)
        {
        }

        /// <summary>
        /// Keeps the given ServerCredentials instance itself, so later changes made through either
        /// object are seen by both.
        /// </summary>
        public DatabaseCredentials(ServerCredentials serverCredentials, string database)
        {
            _serverCredentials = serverCredentials;
            Database = database;
        }

        public static DatabaseCredentials Empty => _empty;

        [Pure]
        public bool IsValid => _serverCredentials.IsValid;

        public bool IntegratedSecurity => _serverCredentials.IntegratedSecurity;
        public bool ImpersonateUser => _serverCredentials.ImpersonateUser;
        public bool RevertUser => _serverCredentials.RevertUser;

        public ServerCredentials GetServerCredentials() { return _serverCredentials.Clone(); }

        public string Server
        {
            get => _serverCredentials.Server;
            set => _serverCredentials.Server= value;
        }

        public string UserName
        {
            get => _serverCredentials.UserName;
            set => _serverCredentials.UserName= value;
        }

        public string Password
        {
            get => _serverCredentials.Password;
            set => _serverCredentials.Password= value;
        }

        // create a connection string from this object
        [Pure]
        public string GetConnectionString()
        {
            return GetConnectionString(ConnectionPoolOption.Default);
        }

        /// <summary>
        /// Returns null, not an exception, when the server settings are invalid; otherwise the
        /// database name is set on the builder that ServerCredentials makes for the requested pool
        /// option.
        /// </summary>
        [Pure]
        public string GetConnectionString(ConnectionPoolOption poolOption)
        {
            string result = null;

            ExpConnectionStringBuilder bldr = null;
            if (IsValid)
            {
                bldr = _serverCredentials.GetConnectionStringBuilder(poolOption);
                bldr.Database = Database;
                result = bldr.GetConnectionString();
            }

            return result;
        }

        /// <summary>
        /// Built from the server settings alone, without the database name.
        /// </summary>
        [Pure]
        public string GetServerConnectionString()
        {
            return _serverCredentials.GetConnectionString();
        }

        /// <summary>
        /// Throws InvalidCastException for a non-DatabaseCredentials argument. A null Database
        /// sorts before any name. Server
        /// settings decide order first, then the database name.
        /// </summary>
        [Pure]
        public int CompareTo(object obj)
        {
            // A null obj passes the cast and then throws NullReferenceException when its
            // _serverCredentials is read.
            DatabaseCredentials otherCreds = (DatabaseCredentials)obj;

            // compare server settings first
            int compareResult = _serverCredentials.CompareTo(otherCreds._serverCredentials);

            // compare database names 2nd
            if (compareResult == 0 && !string.Equals(Database, otherCreds.Database))
            {
                // string.Compare uses the current culture; the Equals check skips it for identical
                // names, and two null names count as equal.
                compareResult = string.Compare(Database, otherCreds.Database);
            }

            return compareResult;
        }

        /// <summary>
        /// Example: server "db1" with a null Database gives "db1:(default)".
        /// </summary>
        public string GetDisplayString()
        {
            return string.Format(
                    "{0}:{1}",
                    _serverCredentials.Server,
                    string.IsNullOrEmpty(Database) ? "(default)" : Database);
        }

        // Log Utilities---------------------------------------------------------------------------
        public string GetLogText()
        {
            // A non-empty password is masked; an empty one prints as nothing.
            return string.Format(
                    "{{DatabaseCredentials: Server={0}; Database={1}; UserName={2}; Password={3}; IntegratedSecurity={4}}}",
                    _serverCredentials.Server,
                    string.IsNullOrEmpty(Database) ? "(default)" : Database,
                    _serverCredentials.UserName,
                    string.IsNullOrEmpty(_serverCredentials.Password) ? string.Empty : "********",
                    IntegratedSecurity);
        }

        // static ---------------------------------------------------------------------------------
        public static DatabaseCredentials FromConnectionString(string connectionString)
        {
            return new DatabaseCredentials(DataUtil.ExtractDataSource(connectionString, false),
                                           DataUtil.ExtractInitialCatalog(connectionString),
                                           DataUtil.ExtractUserName(connectionString),
                                           DataUtil.ExtractPassword(connectionString),
                                           DataUtil.ExtractMinPoolSize(connectionString),
                                           DataUtil.ExtractMaxPoolSize(connectionString));
        }

        // ICloneable -----------------------------------------------------------------------------
        object ICloneable.Clone() { return Clone(); }

        [Pure]
        public DatabaseCredentials Clone()
        {
            // The server part goes through ServerCredentials.Clone, unlike the constructor used
            // next, which keeps the instance it is given.
            ServerCredentials serverCredentials = _serverCredentials.Clone();

            return new DatabaseCredentials(serverCredentials, Database);
        }
    }
}
