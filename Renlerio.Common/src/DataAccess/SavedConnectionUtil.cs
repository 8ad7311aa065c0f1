/*
 * Extension helpers for SavedConnection that pull one named value out of a connection string,
 * choose the ADO.NET provider factory for the connection type, and open a connection.
 * DbAcquireConnection relies on GetDbProviderFactory to reject non-database types before anything
 * is created.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using Microsoft.Data.SqlClient;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.Common.DataAccess
{
    public static class SavedConnectionUtil
    {
        public static bool TryExtractFromConnectionString(this SavedConnection savedConnection,
            string environmentName, string valueName, out string result)
        {
            // The string comes from the saved connection's indexer for environmentName. If it is
            // null, the overload below throws ArgumentNullException.
            return TryExtractFromConnectionString(savedConnection[environmentName], valueName, out result);
        }

        public static bool TryExtractFromConnectionString(string connectionString, string valueName, out string result)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString", "Unable to parse a NULL connection string.");
            }

            // valueName is used as regex text without escaping, and matching ignores case.
            // Example: Server=db1;Database=Shop with Database gives Shop. The value stops at the
            // first ';', and Server=; does not match, so result is null.
            var re = new Regex(valueName + "=(?'VALUE'[^;]+);?", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
            var m = re.Match(connectionString);

            result = m.Success ? m.Groups["VALUE"].Value : null;
            return m.Success;
        }


        public static IDbConnection DbAcquireConnection(this SavedConnection savedConnection, string environmentName = "")
        {
            var providerFactory = savedConnection.GetDbProviderFactory();
            var connection = providerFactory.CreateConnection();
            connection.ConnectionString = savedConnection[environmentName];
            // The connection is returned already open, and the caller owns it and must close or
            // dispose it.
            connection.Open();
            return connection;
        }


        public static DbProviderFactory GetDbProviderFactory(this SavedConnection savedConnection)
        {
            // Types that pass this check but are not mapped below still throw from the default
            // branch.
            if (!savedConnection.IsDatabaseConnection)
            {
                throw new InvalidOperationException("Unexpected or invalid saved connection type: " + savedConnection.ConnectionType);
            }

            DbProviderFactory providerFactory;
            switch (savedConnection.ConnectionType)
            {
                // Both types share the OLE DB factory, so their connection strings must be OLE DB
                // strings.
                case SavedConnectionType.Access:
                case SavedConnectionType.SqlServer_OleDb:
                {
                    providerFactory = OleDbFactory.Instance;
                    break;
                }
                case SavedConnectionType.SqlServer_Native:
                case SavedConnectionType.Special_WebConfigDb:
                case SavedConnectionType.Special_MSCrmDb:
                    providerFactory = SqlClientFactory.Instance;
                    break;
                case SavedConnectionType.Odbc:
                    providerFactory = OdbcFactory.Instance;
                    break;
                default:
                    throw new InvalidOperationException("Unexpected or invalid saved connection type: " + savedConnection.ConnectionType);
            }

            return providerFactory;
        }
    }
}
