using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Renlerio.Core.Mpc.DataAccess.Discovery
{
    /// <summary>
    /// This class can be used to poll the network or local machine to discover the list of accessible SQL Server instances.
    /// </summary>
    [DebuggerStepThrough]
    public static class DbEnumerator
    {
        /// <summary>
        /// These values mirror the ODBC C API constants used by the calls below.
        /// </summary>
        private const short SQL_HANDLE_ENV = 1;
        private const short SQL_HANDLE_DBC = 2;
        private const int SQL_ATTR_ODBC_VERSION = 200;
        private const int SQL_OV_ODBC3 = 3;
        private const short SQL_SUCCESS = 0;
        private const short SQL_SUCCESS_WITH_INFO = 1;
        private const short SQL_NEED_DATA = 99;
        private const string CONNECTION_STRING = @"DRIVER=SQL SERVER";
        /// <summary>
        /// Initial buffer size for the browse result; a larger result triggers the second call.
        /// </summary>
        private const short DEFAULT_RESULT_SIZE = 1024;

        /// <summary>
        /// This API call allocates a handle for a resource.  In this case we are allocating a handle for an environment, connection, or statement.
        /// </summary>
        /// <param name="hType">Type of handle to be allocated.  In our case, we want an environment handle or a connection handle.</param>
        /// <param name="inputHandlePtr">Used to pass an environment or connection handle into the function if one already exists.  This is nullptr in our case.</param>
        /// <param name="outputHandlePtr">Used to output the environment or connection handle address which was allocated.</param>
        /// <returns>SQL_SUCCESS or SQL_SUCCESS_WITH_INFO on success.  Any otherwise indicates an error.</returns>
        [DllImport(@"odbc32.dll")]
        private static extern short SQLAllocHandle(short hType, IntPtr inputHandlePtr, out IntPtr outputHandlePtr);

        /// <summary>
        /// This API function is used to set properties on the Environment handle.  We will use this function to indicate we are using the most recent ODBC API.
        /// </summary>
        /// <param name="hEnv">Environment handle to set the attribute on.</param>
        /// <param name="attribute">Type of attribute to set.</param>
        /// <param name="valuePtr">Address of the value.  We will pass an actual value as opposed to an address.</param>
        /// <param name="stringLength">Length of the string in the previous parameter.  We will not be using a string for this call so we will pass in 0.</param>
        /// <returns>SQL_SUCCESS or SQL_SUCCESS_WITH_INFO on success.  Any otherwise indicates an error.</returns>
        [DllImport(@"odbc32.dll")]
        private static extern short SQLSetEnvAttr(IntPtr hEnv, int attribute, IntPtr valuePtr, int stringLength);

        /// <summary>
        /// ODBC API Function to release a specific type of handle after it has been used.
        /// </summary>
        /// <param name="hType">Type of handle to release.</param>
        /// <param name="handle">Address of handle to release.</param>
        /// <returns>SQL_SUCCESS or SQL_SUCCESS_WITH_INFO</returns>
        [DllImport(@"odbc32.dll")]
        private static extern short SQLFreeHandle(short hType, IntPtr handle);

        /// <summary>
        /// ODBC API Function to browse server connections.
        /// </summary>
        /// <param name="hConn">Connection handle address to browse on.</param>
        /// <param name="inString">String describing the connection information to look up (in this case, SERVER to get the server names of all SQL Sevrers on the network.</param>
        /// <param name="inStringLength">Length of the above string.</param>
        /// <param name="outString">Placeholder for output string.  This functions similar to a chunk.  The result is returned from the function as the "Need Data" retcode (99).</param>
        /// <param name="outStringLength">Length of the output string to be returned (length of outString above).</param>
        /// <param name="outLengthNeeded">Length needed to be returned from the function (if different from outStringLength).  If this value is greater, you will have to reallocate space and call this function again.</param>
        /// <returns>SQL_SUCCESS or SQL_SUCCESS_WITH_INFO on success.  If our result is too large, or our buffer is not initialized and an output is returned, SQL_NEED_DATA is returned and needs to be handled.</returns>
        [DllImport(@"odbc32.dll", CharSet = CharSet.Ansi)]
        private static extern short SQLBrowseConnect(IntPtr hConn, string inString, short inStringLength, StringBuilder outString, short outStringLength, out short outLengthNeeded);

        /// <summary>
        /// Gets all of the SQL Server instances from the local subnet.
        /// </summary>
        /// <returns>An array of strings containing the names of the SQL Server instances, or NULL on failure.</returns>
        public static string[] GetSqlServers()
        {
            // Starts empty so the alias loop below yields an empty array when browsing throws or
            // finds nothing.
            var serverArray = Array.Empty<string>();
            IntPtr hEnv = IntPtr.Zero, hConn = IntPtr.Zero;
            var sSubnets = new StringBuilder(DEFAULT_RESULT_SIZE);
            String[] serversWithAliases;
            try
            {
                //Allocate a handle for an environment so that we can browse the connection.
                var retcode = SQLAllocHandle(SQL_HANDLE_ENV, IntPtr.Zero, out hEnv);
                // An early failure returns null rather than an empty array, and the finally block
                // still frees whatever handles were allocated.
                if (retcode != SQL_SUCCESS && SQL_SUCCESS_WITH_INFO != retcode) return null;

                //Set our ODBC version to the latest version available.
                retcode = SQLSetEnvAttr(hEnv, SQL_ATTR_ODBC_VERSION, (IntPtr) SQL_OV_ODBC3, 0);
                if (retcode != SQL_SUCCESS && SQL_SUCCESS_WITH_INFO != retcode) return null;

                //Allocate and initialize a handle for a connection object
                retcode = SQLAllocHandle(SQL_HANDLE_DBC, hEnv, out hConn);
                if (retcode != SQL_SUCCESS && SQL_SUCCESS_WITH_INFO != retcode) return null;

                // Call SQLBrowseConnect with the correct parameters
                retcode = SQLBrowseConnect(hConn, CONNECTION_STRING, (short) CONNECTION_STRING.Length, sSubnets, DEFAULT_RESULT_SIZE, out var rSize);

                //If our connection string, which defaults to 1024, is too small, we need to reallocate more space and try again.
                if (retcode == SQL_NEED_DATA && rSize > DEFAULT_RESULT_SIZE)
                {
                    sSubnets.EnsureCapacity(rSize + 1);

                    // Call SQLBrowseConnect with the correct parameters and the RSIZE returned
                    retcode = SQLBrowseConnect(hConn, CONNECTION_STRING, (short) CONNECTION_STRING.Length, sSubnets, (short) (rSize + 1), out rSize);
                }
                    
                // SQL_NEED_DATA is accepted because browsing returns it when it hands back the
                // list of servers still to be chosen from.
                if ((retcode != SQL_SUCCESS) && (retcode != SQL_NEED_DATA) && (retcode != SQL_SUCCESS_WITH_INFO)) return null;
                // Parse the response returned from SQLBrowseConnect
                var subnetsLegalMatch = new Regex(@"^SERVER:Server={(?'SERVERS'.*)};", RegexOptions.Singleline);
                var match = subnetsLegalMatch.Match(sSubnets.ToString());
                if (match.Success) serverArray = match.Groups[@"SERVERS"].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (Exception )
            {
                // Errors are not bubbled up to the user.
            }
            finally
            {
                //Free the connection handle
                if (IntPtr.Zero != hConn) SQLFreeHandle(SQL_HANDLE_DBC, hConn);

                //Free the environment handle
                if (IntPtr.Zero != hEnv) SQLFreeHandle(SQL_HANDLE_ENV, hEnv);
            }

            // The SqlBrowse system does not work correctly with VMWARE. It returns the server name of (local),
            // so we'll just replace (local) with Environment.MachineName.
            serversWithAliases = new string[serverArray.Length];
            // Each "(local)" entry is rewritten with the machine name so callers get a name they
            // can connect to.
            for (var i = 0; i < serverArray.Length; i++) serversWithAliases[i] = serverArray[i].Replace(@"(local)", Environment.MachineName);
            return serversWithAliases;
        }
    }
}
