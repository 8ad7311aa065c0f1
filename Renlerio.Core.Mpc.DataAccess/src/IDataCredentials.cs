using System;

namespace Renlerio.Core.Mpc.DataAccess
{
    /// <summary>
    /// Interfact all custodians of connection strings must derive from.
    /// </summary>
    public interface IDataCredentials : IComparable, ICloneable
    {
        /// <summary>
        /// Returns a connection string defaulted to enable safe pooling.
        /// </summary>
        /// <returns>The proper connection string for the database (appropriate for use with SqlConnections).</returns>
        string GetConnectionString();

        /// <summary>
        /// Overload to permit somewhat safer connection pooling bypass.
        /// </summary>
        /// <param name="poolOption">Traditionally NotPooled</param>
        /// <returns>Connection string with/without pooling enabled.</returns>
        string GetConnectionString(ConnectionPoolOption poolOption);

        /// <summary>
        /// Whether or not the credentials are valid.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Whether or not they are using integrated security
        /// </summary>
        bool IntegratedSecurity { get; }

        /// <summary>
        /// Whether or not they are trying to impersonate a user. Mainly for Oracle, very unusual for SQL server to need this.
        /// </summary>
        bool ImpersonateUser { get; }

        /// <summary>
        /// Whether or not they are any any way reverting back to the parent user. Mainly for Oracle, very unusual for SQL server to need this.
        /// </summary>
        bool RevertUser { get; }

        /// <summary>
        /// Obscured representation of the connection string used to build this object - for logging purposes.
        /// </summary>
        /// <returns>The logging-safe string needed.</returns>
        string GetLogText();
    }
}
