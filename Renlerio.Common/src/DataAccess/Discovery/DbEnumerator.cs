/*
 * Lists the SQL Server instances visible on the network through the ODBC browse API. GetSqlServers
 * allocates an ODBC environment handle, sets it to ODBC 3, allocates a connection handle under it,
 * and calls SQLBrowseConnect with only a DRIVER attribute. If the output does not fit, it retries
 * once with a larger buffer. The server list is parsed out of the returned browse string, and the
 * handles are freed in the finally block. A failed step or any exception yields null.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Renlerio.Common.DataAccess.Discovery
{
    /// <summary>
    /// Makes the debugger step over these methods instead of into them.
    /// </summary>
    [DebuggerStepThrough]
    public static class DbEnumerator
    {
        [DllImport("odbc32.dll", EntryPoint = "SQLAllocHandle")]
        private static extern short SQLAllocHandle(
            short hType, IntPtr inputHandle, out IntPtr outputHandlePtr);

        [DllImport("odbc32.dll", EntryPoint = "SQLSetEnvAttr")]
        private static extern short SQLSetEnvAttr(
            IntPtr hEnv, int attribute, IntPtr valuePtr, int stringLength);

        [DllImport("odbc32.dll", EntryPoint = "SQLFreeHandle")]
        private static extern short SQLFreeHandle(short hType, IntPtr handle);


        /// <summary>
        /// Strings are marshalled as ANSI, the length arguments are counts of characters, and
        /// outLengthNeeded receives the full length of the output string.
        /// </summary>
        [DllImport("odbc32.dll", EntryPoint = "SQLBrowseConnect",
            CharSet = CharSet.Ansi)]
        private static extern short SQLBrowseConnect(
            IntPtr hconn, string inString, short inStringLength,
            StringBuilder outString, short outStringLength, out short outLengthNeeded);

        private const short SQL_HANDLE_ENV = 1;
        private const short SQL_HANDLE_DBC = 2;
        private const int SQL_ATTR_ODBC_VERSION = 200;
        private const int SQL_OV_ODBC3 = 3;
        private const short SQL_SUCCESS = 0;
        private const short SQL_SUCCESS_WITH_INFO = 1;
        private const short SQL_NEED_DATA = 99;

        /// <summary> 
        /// Tries to enumerate Sql Servers using ODBC
        /// </summary>
        /// <returns>array of visible server names; null if it fails</returns>
        public static string[] GetSqlServers()
        {
            string[] serverList = null;
            // initialise long pointer
            var environmentHandle = IntPtr.Zero;
            var connectionHandle = IntPtr.Zero;

            // setup Output String pointer, will be used later to recieve servers
            var outString = new StringBuilder(1024);
            // Allocate environment handle  
            try
            {
                // An environment handle has no parent, so the zero handle is passed as its input
                // handle.
                var retVal = SQLAllocHandle(SQL_HANDLE_ENV, environmentHandle, out environmentHandle);
                // Each early return still runs the finally block, which frees whatever handles
                // were allocated so far.
                if (retVal != SQL_SUCCESS && SQL_SUCCESS_WITH_INFO != retVal) return null;
                // Set the ODBC version environment attribute  
                retVal = SQLSetEnvAttr(environmentHandle, SQL_ATTR_ODBC_VERSION, (IntPtr)SQL_OV_ODBC3, 0);
                if (retVal != SQL_SUCCESS && SQL_SUCCESS_WITH_INFO != retVal) return null;
                // Allocate connection handle  
                retVal = SQLAllocHandle(SQL_HANDLE_DBC, environmentHandle, out connectionHandle);
                if (retVal != SQL_SUCCESS && SQL_SUCCESS_WITH_INFO != retVal) return null;

                // Establish connection to SQL Server
                var countOfExtraBytesNeeded = (short)outString.Capacity;
                // SQL_NEED_DATA is the expected result here, because the browse output lists the
                // values allowed for the next attribute, which are the servers.
                retVal = SQLBrowseConnect(connectionHandle, "DRIVER=SQL SERVER", (short)"DRIVER=SQL SERVER".Length, outString,
                    (short)1024, out countOfExtraBytesNeeded);
                // Example: a reported length of 1500 grows the buffer to 1501 and repeats the
                // call, while a length within 1024 keeps the first output.
                if (SQL_NEED_DATA == retVal && countOfExtraBytesNeeded > 1024)
                {
                    // retry with more room; the necessary buffer size is passed back in out argument, plus an extra byte
                    outString.Capacity = countOfExtraBytesNeeded + 1;
                    retVal = SQLBrowseConnect(connectionHandle, "DRIVER=SQL SERVER", (short)"DRIVER=SQL SERVER".Length, outString,
                        (short)(countOfExtraBytesNeeded + 1), out countOfExtraBytesNeeded);
                }
                // SQL_NEED_DATA counts as success because the browse step ends there and the
                // output string already holds the server list.
                if (retVal != SQL_SUCCESS && SQL_NEED_DATA != retVal && SQL_SUCCESS_WITH_INFO != retVal)
                    return null;

                //parse Output String to get servers
                var regEx = new Regex(@"^SERVER:Server={(?'SERVERS'.*)};", RegexOptions.Singleline);
                // A browse string starting with SERVER:Server={A,B}; yields [A, B], and empty
                // entries are dropped. If there is no match, serverList stays null.
                var m = regEx.Match(outString.ToString());
                if (m.Success)
                    serverList = m.Groups["SERVERS"].Value.Split(new[] {','},
                        StringSplitOptions.RemoveEmptyEntries);
              }
            catch (Exception)
            {
            }
            finally
            {
                // The connection handle is freed before the environment handle it was allocated
                // under.
                if (IntPtr.Zero != connectionHandle)
                {
                    SQLFreeHandle(SQL_HANDLE_DBC, connectionHandle);
                }
                if (IntPtr.Zero != environmentHandle)
                {
                    SQLFreeHandle(SQL_HANDLE_ENV, environmentHandle);
                }
            }

            // Reached with null when any step failed, threw, or produced output that did not
            // match.
            if (serverList == null)
            {
                return null;
            }
            var result = new string[serverList.Length];
            for (int ii = 0; ii < serverList.Length; ii++)
            {
                // Example: (local)\SQLEXPRESS becomes HOST\SQLEXPRESS on a machine named HOST.
                result[ii] = serverList[ii].Replace("(local)", Environment.MachineName);
            }
            return result;
        }
    }
}
