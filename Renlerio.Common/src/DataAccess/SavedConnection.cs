/*
 * Holds a named connection that keeps one connection string per environment, with one entry acting
 * as the default. The public constructors store each string through the indexer, which upper-cases
 * the environment name. If no type is given, they infer one from the stored strings. The
 * DataSource, Path and Catalog properties parse only the default string with two shared regexes,
 * and the Is... properties classify the connection by its ConnectionType alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.Common.DataAccess
{
    [Serializable]
    public sealed class SavedConnection
    {
        /// <summary>
        /// Used only to build the shared Empty instance, which keeps RevertIdentity false, unlike
        /// connections made through the public constructors.
        /// </summary>
        private SavedConnection()
        {
            ConnectionName = null;
            ConnectionString = null;
            ConnectionType = SavedConnectionType.Unknown;
            RevertIdentity = false;
        }

        /// <summary>
        /// Stores the single string under the default environment name, so ConnectionString and any
        /// environment without its own entry return it.
        /// </summary>
        public SavedConnection(Guid connectionId, string connectionName, string connectionString, SavedConnectionType connectionType) : this(connectionId, connectionName, new[] { ("", connectionString) }, connectionType) { }

        /// <summary>
        /// A null sequence stores nothing and leaves Count at zero. A repeated environment name
        /// keeps the last value, because each pair is written through the indexer.
        /// </summary>
        public SavedConnection(Guid connectionId, string connectionName, IEnumerable<(string envName, string value)> connectionStrings, SavedConnectionType connectionType)
        {
            ConnectionId = connectionId;
            ConnectionName = connectionName;

            if (connectionStrings != null)
            {
                foreach (var (key, value) in connectionStrings)
                {
                    this[key] = value;
                }
            }
            // Inference walks the strings in key order, so the default entry comes first, and the
            // first non-Unknown result wins. An empty default yields Unknown and the loop moves
            // on. Any other non-empty string resolves to at least SqlServer_Native, so the first
            // non-empty string decides the type.
            if (SavedConnectionType.Unknown == connectionType)
            {
                foreach (var connStr in EnumConnectionStrings().Select(x => x.connectionString))
                {
                    connectionType = ResolveConnectionType(connStr);
                    if (SavedConnectionType.Unknown != connectionType)
                    {
                        break;
                    }
                }
            }
            ConnectionType = connectionType;
            RevertIdentity = true;
        }

        /// <summary>
        /// IsEmpty compares against this exact instance, so another connection with no strings is
        /// not reported as empty.
        /// </summary>
        public static SavedConnection Empty { get; } = new SavedConnection();

        public Guid ConnectionId { get; set; }

        public string ConnectionName { get; set; }

        public SavedConnectionType ConnectionType { get; set; }
        public bool RevertIdentity { get; set; }

        public DateTime? DateLastAccessed { get; set; }

        public bool IsDisabled { get; set; }
        public bool IsFamily { get; set; }

        public static readonly Guid ReservedConnectionId_WebConfig = new Guid("{00000000-0000-0000-0000-000000000001}");

        public const string DefaultEnvironmentName = "";
        private readonly CaseInsensitiveDictionary<string> _connectionStrings = new CaseInsensitiveDictionary<string>();

        /// <summary>
        /// Looks the name up exactly as passed, while the indexer upper-cases names before storing.
        /// With validateConnection set, an entry holding a null or empty string counts as absent.
        /// </summary>
        public bool HasEnvironment(string environmentName, bool validateConnection = true)
        {
            return _connectionStrings.TryGetValue(environmentName, out var connectionString) &&
                   (!validateConnection || !string.IsNullOrEmpty(connectionString));
        }

        public string ConnectionString
        {
            get => this[DefaultEnvironmentName];
            set => this[DefaultEnvironmentName] = value;
        }

        static readonly Regex _regDataSource;
        static readonly Regex _regInitialCatalog;

        static SavedConnection()
        {
            // Each key match ignores case, and the capture runs up to the next semicolon. For
            // "Data Source=srv\inst;Initial Catalog=Sales" the two regexes capture "srv\inst" and
            // "Sales".
            _regDataSource = new Regex("Data Source=(?'DBPATH'[^;]+);?", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
            _regInitialCatalog = new Regex("Initial Catalog=(?'CATALOG'[^;]+);?", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        }

        public string DataSource
        {
            get
            {
                // Only the default environment's string is read. If no default was stored, the
                // value is treated as empty.
                var match = _regDataSource.Match(ConnectionString ?? string.Empty);

                if (match.Success == false)
                {
                    return string.Empty;
                }
                return match.Groups["DBPATH"].Value;
            }
        }

        /// <summary>
        /// Drops the last backslash and everything after it. "C:\data\app.mdb" gives "C:\data", and
        /// "srv\inst" gives "srv". A data source with no backslash is returned whole.
        /// </summary>
        public string Path
        {
            get
            {
                var strDataSource = DataSource;
                if (string.IsNullOrEmpty(strDataSource))
                {
                    return string.Empty;
                }

                var index = strDataSource.LastIndexOf('\\');
                if (index > -1)
                {
                    return strDataSource.Substring(0, index);
                }
                return strDataSource;
            }
        }

        public string Catalog
        {
            get
            {
                var match = _regInitialCatalog.Match(ConnectionString ?? string.Empty);

                if (match.Success == false)
                {
                    return string.Empty;
                }
                return match.Groups["CATALOG"].Value;
            }
        }

        public string this[string environmentName]
        {
            get
            {
                if (environmentName is null)
                {
                    throw new ArgumentNullException(nameof(environmentName), "Unable to retrieve connection with a NULL environment name.");
                }

                environmentName = environmentName.ToUpperInvariant();
                // A named environment with no entry falls back to the default string. Asking for
                // the default itself never falls back, and result stays null when nothing matches.
                if ((!_connectionStrings.TryGetValue(environmentName, out var result)) && environmentName.Length>0)
                {
                    _connectionStrings.TryGetValue(DefaultEnvironmentName, out result);
                }

                return result;
            }
            set
            {
                if (environmentName is null)
                {
                    throw new ArgumentNullException(nameof(environmentName), "Unable to save connection with a NULL environment name.");
                }
                // Keys are upper-cased on write, so "Prod" and "PROD" share one entry. A null
                // value is still stored, and it adds to Count.
                _connectionStrings[environmentName.ToUpperInvariant()] = value;
            }
        }

        /// <summary>
        /// Unlike the indexer, this neither upper-cases the name nor falls back to the default.
        /// </summary>
        public bool TryGetConnectionString(string environmentName, out string result)
        {
            return _connectionStrings.TryGetValue(environmentName, out result);
        }

        public IEnumerable<(string envName, string connectionString)> EnumConnectionStrings()
        {
            // A non-default entry whose value is null or whitespace is skipped. The default entry
            // is always yielded when present, even if blank, so this can return fewer items than
            // Count.
            foreach (var kvp in _connectionStrings
                .Where(kvp => kvp.Key == DefaultEnvironmentName || !string.IsNullOrWhiteSpace(kvp.Value))
                .OrderBy(kvp => kvp.Key))
            {
                yield return (kvp.Key, kvp.Value);
            }
        }

        public bool IsRuntimeConnectionString => CalcIsRuntimeConnectionString(ConnectionType);

        /// <summary>
        /// These four special types count as runtime connection strings. Two of them,
        /// Special_WebConfigDb and Special_MSCrmDb, also count as database connections.
        /// </summary>
        public static bool CalcIsRuntimeConnectionString(SavedConnectionType connectionType)
        {
            return SavedConnectionType.Special_WebConfigDb == connectionType
                   || SavedConnectionType.Special_MSCrmDb == connectionType
                   || SavedConnectionType.Special_MSCrmWebSvc == connectionType
                   || SavedConnectionType.Special_Assembly == connectionType;
        }

        public bool IsDatabaseConnection => CalcIsDatabaseConnection(ConnectionType);

        public bool IsEmpty()
        {
            return (ReferenceEquals(this, Empty));
        }


        public int Count => _connectionStrings.Count;

        public static bool CalcIsDatabaseConnection(SavedConnectionType connectionType)
        {
            return connectionType == SavedConnectionType.SqlServer_Native
                   || connectionType == SavedConnectionType.SqlServer_OleDb
                   || connectionType == SavedConnectionType.Special_WebConfigDb
                   || connectionType == SavedConnectionType.Special_MSCrmDb
                   || connectionType == SavedConnectionType.Access;
        }

        public bool IsWebServiceConnection => calcIsWebServiceConnection(ConnectionType);


        /// <summary>
        /// Only the CRM web service type counts as a web service connection here.
        /// </summary>
        private static bool calcIsWebServiceConnection(SavedConnectionType connectionType)
        {
            if (connectionType == SavedConnectionType.Special_MSCrmWebSvc)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The checks run in order, so an ODBC string that names an .mdb file, such as
        /// "Driver={Microsoft Access Driver (*.mdb)};Dbq=a.mdb", resolves to Odbc rather than
        /// Access. SQLOLEDB matches only when a semicolon directly follows the provider name.
        /// </summary>
        internal static SavedConnectionType ResolveConnectionType(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return SavedConnectionType.Unknown;
            }
            // TYPE: http://support.microsoft.com/kb/200190
            if (connectionString.Contains("Driver=", StringComparison.InvariantCultureIgnoreCase) ||
                connectionString.Contains("DSN=", StringComparison.InvariantCultureIgnoreCase))
            {
                return SavedConnectionType.Odbc;
            }
            // TYPE: http://support.microsoft.com/kb/138335
            if (connectionString.Contains("Provider=SQLOLEDB;", StringComparison.InvariantCultureIgnoreCase))
            {
                return SavedConnectionType.SqlServer_OleDb;
            }
            // TYPE: http://support.microsoft.com/kb/255632
            if (connectionString.Contains(".mdb", StringComparison.InvariantCultureIgnoreCase))
            {
                return SavedConnectionType.Access;
            }
            // Any non-empty string that matches none of the checks is treated as a native SQL
            // Server string.
            return SavedConnectionType.SqlServer_Native;
        }
    }
}
