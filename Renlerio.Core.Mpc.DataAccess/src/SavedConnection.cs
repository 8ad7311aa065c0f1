using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Text.RegularExpressions;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Mpc.DataAccess.OleDb;

namespace Renlerio.Core.Mpc.DataAccess
{
    [Serializable]
    public sealed class SavedConnection
    {
        /// <summary>
        /// The empty name is the global environment every lookup falls back to.
        /// </summary>
        public const string DefaultEnvironmentName = "";

        #region Private

        /// <summary>
        /// ExplicitCapture keeps only the named group; the value runs up to the next semicolon, so
        /// a quoted value containing one is cut short.
        /// </summary>
        private static readonly Regex _regDataSource = new Regex(@"Data Source=(?'DBPATH'[^;]+);?", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.ExplicitCapture);
        private static readonly Regex _regProvider = new Regex(@"Provider=(?'PROVIDER'[^;]+);?", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.ExplicitCapture);
        private static readonly Regex _regInitialCatalog = new Regex(@"Initial Catalog=(?'CATALOG'[^;]+);?", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.ExplicitCapture);

        private readonly CaseInsensitiveDictionary<string> _connectionStrings = new CaseInsensitiveDictionary<string>();

        #endregion


        /// <summary>
        /// Constructs empty SavedConnection.
        /// </summary>
        private SavedConnection()
        {
            ConnectionName = null;
            ConnectionString = null;
            ConnectionType = SavedConnectionType.Unknown;
            RevertIdentity = false;
        }

        /// <summary>
        /// Constructs a <see cref="SavedConnection"/>, with a single connection string that applies to all environments.
        /// </summary>
        /// <param name="connectionId">GUID assigned to this connection.</param>
        /// <param name="connectionName">Connection name.</param>
        /// <param name="connectionString"></param>
        /// <param name="connectionType"></param>
        public SavedConnection(Guid connectionId, string connectionName, string connectionString, SavedConnectionType connectionType)
            : this(connectionId, connectionName, new[] { new ValueTuple<string, string>("", connectionString) }, connectionType)
        { }

        /// <summary>
        /// Constructs a <see cref="SavedConnection"/> that is environment-aware.
        /// </summary>
        /// <param name="connectionId">GUID assigned to this connection.</param>
        /// <param name="connectionName">Connection name.</param>
        /// <param name="connectionStrings">One or more environment-specific connection strings, in the form ("EnvironmentName", "ConnectionString)</param>
        /// <param name="connectionType"></param>
        public SavedConnection(Guid connectionId, string connectionName, IEnumerable<ValueTuple<string, string>> connectionStrings, SavedConnectionType connectionType)
        {
            ConnectionId = connectionId;
            ConnectionName = connectionName;

            if (connectionStrings != null)
            {
                // populate
                foreach ((var connectionEnvironment, var connectionString) in connectionStrings)
                {
                    // Goes through the indexer so keys are upper-cased; a later duplicate
                    // environment name overwrites an earlier one.
                    this[connectionEnvironment] = connectionString;
                }
            }

            // Typically, the connection type is resolved elsewhere "upchain", but 
            // we want to handle the scenario in which it isn't.
            if (SavedConnectionType.Unknown == connectionType)
            {
                // When no type is given, it is taken from the first connection string, in key
                // order, that resolves to a known type.
                foreach (var cs in EnumConnectionStrings().Select(x => x.Item2))
                {
                    connectionType = ResolveDbConnectionType(cs);
                    if (SavedConnectionType.Unknown != connectionType) break;
                }
            }

            ConnectionType = connectionType;
            RevertIdentity = true;
        }

        /// <summary>
        /// An empty instance (for testing equality)
        /// </summary>
        public static SavedConnection Empty { get; } = new SavedConnection();

        public static readonly Guid ReservedConnectionId_WebConfig = new Guid("{00000000-0000-0000-0000-000000000001}");

        #region Properties

        public Guid ConnectionId { get; set; }

        public string ConnectionName { get; set; }

        public SavedConnectionType ConnectionType { get; set; }

        public bool RevertIdentity { get; set; }

        public DateTime? DateLastAccessed { get; set; }

        public bool IsDisabled { get; set; }

        /// <summary>
        /// Is This A Data Center Family Instance?
        /// </summary>
        public bool IsFamily { get; set; }

        /// <summary>
        /// Returns true if this <see cref="SavedConnection"/> has a connection string defined for the specified environment.
        /// </summary>
        /// <param name="environmentName">Environment name to be resolved.</param>
        /// <param name="validateConnection">Check that the connection string is not null or empty.</param>
        /// <returns></returns>
        public bool HasEnvironment(string environmentName, bool validateConnection = true)
        {
            // Looks the name up as given, unlike the indexer, so a match depends on the dictionary
            // comparing keys without regard to case; no fallback to the global entry happens here.
            return _connectionStrings.TryGetValue(environmentName, out var cn)
                && (!validateConnection || !string.IsNullOrEmpty(cn));
        }

        public string ConnectionString
        {
            // Shorthand for the global entry.
            get => this[""];
            set => this[""] = value;
        }


        /// <summary>
        /// The Data Source for the Connection, or empty.
        /// </summary>
        public string DataSource
        {
            get
            {
                var m = _regDataSource.Match(ConnectionString ?? string.Empty);
                return m.Success ? m.Groups["DBPATH"].Value : string.Empty;
            }
        }

        /// <summary>
        /// Return the Path for the Full Connection, or empty.
        /// </summary>
        public string Path
        {
            get
            {
                var dataSource = DataSource;
                if (string.IsNullOrEmpty(dataSource)) return string.Empty;

                // Only backslashes are treated as separators; for "C:\Data\a.mdb" this returns
                // "C:\Data", and with no backslash the whole data source is returned.
                var finalSlashIndex = dataSource.LastIndexOf('\\');

                return (finalSlashIndex > -1) ? dataSource.Substring(0, finalSlashIndex) : dataSource;
            }
        }

        /// <summary>
        /// Return the Provider for the Full Connection, or empty.
        /// </summary>
        public string Provider
        {
            get
            {
                var m = _regProvider.Match(ConnectionString ?? string.Empty);
                return m.Success ? m.Groups["PROVIDER"].Value : string.Empty;
            }
        }

        public string DisplayedLocation =>
            (ConnectionType == SavedConnectionType.SqlServer_Native || ConnectionType == SavedConnectionType.SqlServer_OleDb)
            ? "Catalog: " + Catalog + " (Provider: " + Provider + ")"
            : DataSource;


        /// <summary>
        /// The Catalog for the Connection, or empty.
        /// </summary>
        public string Catalog
        {
            get
            {
                var m = _regInitialCatalog.Match(ConnectionString ?? string.Empty);
                return m.Success ? m.Groups["CATALOG"].Value : string.Empty;
            }
        }

        /// <summary>
        /// Access a connection string by environment name.
        /// If no connection string exists for a non-empty <paramref name="environmentName"/>,
        /// falls back to the global ("") environment.
        /// </summary>
        /// <param name="environmentName"></param>
        /// <returns></returns>
        public string this[string environmentName]
        {
            get
            {
                if (environmentName == null) throw new ArgumentNullException(nameof(environmentName), "Unable to retrieve connection with a NULL environment name.");
                // Upper-casing keeps keys consistent with the setter; the global fallback only
                // applies to a non-empty name, so looking up "" never falls back.
                environmentName = environmentName.ToUpperInvariant();

                if (!_connectionStrings.TryGetValue(environmentName, out var result)
                    && environmentName.Length > 0)
                {
                    // fallback to global
                    _connectionStrings.TryGetValue("", out result);
                }

                return result;
            }
            set
            {
                if (environmentName == null) throw new ArgumentNullException(nameof(environmentName), "Unable to save connection with a NULL environment name.");
                _connectionStrings[environmentName.ToUpperInvariant()] = value;
            }
        }

        /// <summary>
        /// Safe getter using TryGetValue.
        /// </summary>
        /// <param name="environmentName"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool TryGetConnectionString(string environmentName, out string result)
        {
            return _connectionStrings.TryGetValue(environmentName, out result);
        }

        /// <summary>
        /// Enumerates all connection strings for this <see cref="SavedConnection"/>.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ValueTuple<string,string>> EnumConnectionStrings() 
        {
            // However, it *is* still true that you can have the same string more than once
            // in the environments dictionary, which needs to be dealt with as of this
            // writing for contained connections.

            foreach (var entry in _connectionStrings
                .Where(kvp => ("" == kvp.Key) || (!string.IsNullOrWhiteSpace(kvp.Value)))
                .OrderBy(kvp => kvp.Key))
            {
                yield return new ValueTuple<string,string>(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// True if <see cref="ConnectionType"/> is valid for target <see cref="RuntimeConnectionString"/>.
        /// </summary>
        public bool IsRuntimeConnectionString => CalcIsRuntimeConnectionString(ConnectionType);

        /// <summary>
        /// Calculate whether the given connection type is valid for target <see cref="RuntimeConnectionString"/>.
        /// </summary>
        public static bool CalcIsRuntimeConnectionString(SavedConnectionType connectionType)
        {
            // Negated conjunction: true only for the five Special_ types listed.
            return !(SavedConnectionType.Special_WebConfigDb != connectionType
                     && SavedConnectionType.Special_MSCrmDb != connectionType
                     && SavedConnectionType.Special_MSCrmWebSvc != connectionType
                     && SavedConnectionType.Special_Assembly != connectionType
                     && SavedConnectionType.Special_RenlerioSalesforceSvc != connectionType);
        }

        /// <summary>
        /// True when this <see cref="SavedConnection"/> is for a database (not a webservice, etc).
        /// </summary>
        public bool IsDatabaseConnection => CalcIsDatabaseConnection(ConnectionType);

        /// <summary>
        /// Indicates this instance is the <see cref="Empty"/> instance.
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            return ReferenceEquals(this, Empty);
        }

        /// <summary>
        /// Gets the number of connection strings this <see cref="SavedConnection"/> manages (environments).
        /// </summary>
        public int Count => _connectionStrings.Count;

        /// <summary>
        /// Returns true if connection type indicates it represents a database connection.
        /// </summary>
        /// <param name="connectionType"></param>
        /// <returns></returns>
        public static bool CalcIsDatabaseConnection(SavedConnectionType connectionType)
        {
            switch (connectionType)
            {
                case SavedConnectionType.Access:
                case SavedConnectionType.SqlServer_OleDb:
                case SavedConnectionType.SqlServer_Native:
                case SavedConnectionType.Odbc:
                case SavedConnectionType.Special_WebConfigDb:
                case SavedConnectionType.Special_MSCrmDb:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when this <see cref="SavedConnection"/> is for a webservice (not a database connection).
        /// </summary>
        public bool IsWebServiceConnection => calcIsWebServiceConnection(ConnectionType);

        private static bool calcIsWebServiceConnection(SavedConnectionType connectionType)
        {
            switch (connectionType)
            {
                case SavedConnectionType.Special_MSCrmWebSvc:
                case SavedConnectionType.Special_RenlerioSalesforceSvc:
                    return true;

            }
            return false;
        }

        /// <summary>
        /// <para>
        /// Take a connection string and resolve a <see cref="SavedConnectionType"/>.
        /// </para>
        /// </summary>
        /// <param name="connectionString"></param>
        public static SavedConnectionType ResolveDbConnectionType(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString)) return SavedConnectionType.Unknown;

            // Order matters: ODBC markers win over a provider, and a provider wins over an .mdb
            // path, so a provider string that names an .mdb is typed SqlServer_OleDb; anything
            // else is treated as native SQL Server.
            return connectionString.Contains("Driver=", StringComparison.InvariantCultureIgnoreCase)
                || connectionString.Contains("DSN=", StringComparison.InvariantCultureIgnoreCase)
                ? SavedConnectionType.Odbc
                : OleDbUtil.HasOleDbProvider(connectionString)
                ? SavedConnectionType.SqlServer_OleDb
                : connectionString.Contains(".mdb", StringComparison.InvariantCultureIgnoreCase)
                    ? SavedConnectionType.Access
                    : SavedConnectionType.SqlServer_Native;
        }

        #endregion
    }
}
