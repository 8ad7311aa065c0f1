/*
 * Finds which processes hold a file open, using the Windows Restart Manager.
 * IdentifyLockingProcesses starts a session under a new GUID key and registers the single file. It
 * asks RmGetList for the number of entries needed, calls it again with an array of that size, and
 * maps each process ID to a Process. The session is ended in a finally block. The method is lazy:
 * the session opens on the first MoveNext and closes when enumeration ends or the enumerator is
 * disposed. IsLocked filters the same sequence with a predicate.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using Diag = System.Diagnostics;

namespace Renlerio.Common.IO
{
    public static class FileUtil
    {
        #region Restart Manager Native Stuff
        #region Constants

        private const int ERROR_SUCCESS = 0;
        private const int ERROR_MORE_DATA = 234;
        // dwReason = RmRebootReasonNone,
        private const int RmRebootReasonNone = 0;

        // CCH_RM_MAX_APP_NAME = 255,
        private const int CCH_RM_MAX_APP_NAME = 255;
        // CCH_RM_MAX_SVC_NAME = 63,
        private const int CCH_RM_MAX_SVC_NAME = 63;

        #endregion  // Constants

        #region Types

        private enum RM_APP_TYPE
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }

        /// <summary>
        /// The layout must match the native record. The two names are inline Unicode buffers of 256
        /// and 64 characters, with the extra character for the terminator.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
            public string strAppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
            public string strServiceShortName;

            public RM_APP_TYPE ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;
            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        /// <summary>
        /// C# structs are sequential by default, so this matches the native pair of process ID and
        /// start time.
        /// </summary>
        private struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        #endregion // Types

        #region Extern entry points

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint pSessionHandle,
            UInt32 nFiles,
            string[] rgsFilenames,
            UInt32 nApplications,
            [In] RM_UNIQUE_PROCESS[] rgApplications,
            UInt32 nServices,
            string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(
            uint dwSessionHandle,
            out uint pnProcInfoNeeded,
            ref uint pnProcInfo,
            [In, Out] RM_PROCESS_INFO[] rgAffectedApps,
            ref uint lpdwRebootReasons);

        #endregion  // Extern entry points
        #endregion  // Restart Manager Native Stuff

        // Use RM to detect who is locking a file
        public static bool IsLocked(string filePath, Func<Diag::Process, bool> fnPredicate = null)
        {
            // With the default predicate, any locking process makes the result true. Any stops at
            // the first match and disposes the enumerator, which ends the session.
            if (fnPredicate == null)
            {
                fnPredicate = p => true;
            }
            return IdentifyLockingProcesses(filePath).Any(fnPredicate);
        }

        // Use RM to detect who is locking a file
        public static IEnumerable<Diag::Process> IdentifyLockingProcesses(string filePath)
        {
            uint sessionHandle;
            // A fresh key for each call keeps concurrent calls in separate sessions.
            var key = Guid.NewGuid().ToString();
            int sessionResult = RmStartSession(out sessionHandle, 0, key);
            // A failed start yields an empty sequence, so IsLocked returns false.
            if (sessionResult != ERROR_SUCCESS)
            {
                // already in use?
                yield break;
            }
            try
            {
                // Registers one file, no applications and no services.
                var errorResult = RmRegisterResources(sessionHandle, 1, new[] {filePath}, 0, null, 0, null);
                if (errorResult != ERROR_SUCCESS)
                {
                    // may not be in use?
                    yield break;
                }
                uint reason = RmRebootReasonNone;
                uint pnProcInfoNeeded = 0;
                uint pnProcInfo = 0;

                // With a null array and zero capacity, this call only reports the needed count in
                // pnProcInfoNeeded. Only ERROR_MORE_DATA leads on, so any other result, including
                // success with no process listed, yields nothing.
                int res = RmGetList(sessionHandle, out pnProcInfoNeeded,
                    ref pnProcInfo, null, ref reason);

                if (res != 0 && res == ERROR_MORE_DATA)
                {
                    // Create an array to store the process results
                    var processInfo = new RM_PROCESS_INFO[pnProcInfoNeeded];
                    // pnProcInfo carries the array capacity in and the filled count out. If the
                    // second call does not return success, nothing is yielded.
                    pnProcInfo = pnProcInfoNeeded;

                    // Get the list
                    res = RmGetList(sessionHandle, out pnProcInfoNeeded,
                        ref pnProcInfo, processInfo, ref reason);
                    if (res == ERROR_SUCCESS)
                    {
                        for (int ii = 0; ii < pnProcInfo; ii++)
                        {
                            Diag::Process p;
                            try
                            {
                                // A process that has already exited makes GetProcessById throw,
                                // and that process is skipped.
                                p = Diag::Process.GetProcessById(processInfo[ii].Process.dwProcessId);
                            }
                            catch (Exception)
                            {
                                p = null;
                            }
                            if (p != null)
                            {
                                yield return p;
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on normal completion, after a yield break, or when a caller disposes the
                // enumerator early.
                RmEndSession(sessionHandle);
            }
        }

    }
}
