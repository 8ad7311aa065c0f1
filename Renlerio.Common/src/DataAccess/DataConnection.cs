/*
 * Opens SqlConnections for Data, resolving the connection string in a fixed order: the credentials
 * passed in, then a string stored in the call context under Data.DbConnectionContextId, then
 * DataContext.Current. Every path returns an opened connection that the caller owns and must
 * dispose. A non-pooled request is passed on to the credentials or context, and the call-context
 * and DataContext paths also append "; Pooling=false".
 */
using Microsoft.Data.SqlClient;
using System.Runtime.Remoting.Messaging;
using System.Security.Permissions;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.Common.DataAccess
{
    internal static class DataConnection
    {
        internal static SqlConnection Acquire()
        {
            return acquire(ConnectionPoolOption.Default, null);
        }

        internal static SqlConnection Acquire(IDataCredentials credentials)
        {
            return acquire(ConnectionPoolOption.Default, credentials);
        }

        /// <summary>
        /// Skips the lookup: the string is opened as given, and revertUser decides the
        /// impersonation scope.
        /// </summary>
        internal static SqlConnection Acquire(string connectionString, bool revertUser)
        {
            return acquire(connectionString, revertUser);
        }

        internal static SqlConnection AcquireNonPooled()
        {
            return acquire(ConnectionPoolOption.NotPooled, null);
        }

        internal static SqlConnection AcquireNonPooled(IDataCredentials credentials)
        {
            return acquire(ConnectionPoolOption.NotPooled, credentials);
        }

        /// <summary>
        /// When the resolved settings ask for REVERT, only Open runs inside the RevertImpersonator
        /// scope.
        /// </summary>
        private static SqlConnection acquire(ConnectionPoolOption pool, IDataCredentials credentials)
        {
            string connectionString = getConnectionString(pool, credentials, out bool revertUser);

            SqlConnection cn = new SqlConnection(connectionString);

            if (revertUser)
            {
                using (new RevertImpersonator())
                {
                    cn.Open();
                }
            }
            else
            {
                cn.Open();
            }

            return cn;
        }

        private static SqlConnection acquire(string connectionString, bool revertUser)
        {
            SqlConnection cn = new SqlConnection(connectionString);

            if (revertUser)
            {
                using (new RevertImpersonator())
                {
                    cn.Open();
                }
            }
            else
            {
                cn.Open();
            }

            return cn;
        }

        /// <summary>
        /// revertUser is an out parameter, so each return path sets it; the fall-through path sets
        /// false and returns null.
        /// </summary>
        private static string getConnectionString(ConnectionPoolOption pool, IDataCredentials credentials, out bool revertUser)
        {
            if (credentials != null)
            {
                revertUser = credentials.RevertUser;
                return credentials.GetConnectionString(pool);
            }
            else
            {
                // Checks the call stack for Infrastructure permission before the call context is
                // read.
                new SecurityPermission(SecurityPermissionFlag.Infrastructure).Demand();

                // see if the context has a connection string set (primarily used in diagnostic/testing scenarios)
                if (CallContext.GetData(Data.DbConnectionContextId) is string connectionString)
                {
                    revertUser = false;

                    // Example: "Server=a;Database=b" requested NotPooled becomes
                    // "Server=a;Database=b; Pooling=false".
                    return ConnectionPoolOption.NotPooled == pool ? connectionString + "; Pooling=false" : connectionString;
                }
            }
            // no credentials specified, try DataContext...

            try
            {
                // Current throws when no context is set. That exception and the
                // InvalidOperationException below are caught and logged by the catch, so the
                // caller gets a null string instead.
                DataContext dc = DataContext.Current;

                if (dc.RequiresExplicitConnections)
                {
                    throw new System.InvalidOperationException("DataContext requires explicit connections and a database connection string was not specified for this request.");
                }

                string connectionString  = dc.GetConnectionString(pool);

                revertUser = dc.RevertUser;

                return ConnectionPoolOption.NotPooled == pool ? connectionString + "; Pooling=false" : connectionString;

            }
#pragma warning disable CA1031 // original code gobbled
            catch (System.Exception ex)
#pragma warning restore CA1031
            {
                Log.WriteDiagExceptionIf(1, ex);
            }

            revertUser = false;

            return null;
        }
    }
}
