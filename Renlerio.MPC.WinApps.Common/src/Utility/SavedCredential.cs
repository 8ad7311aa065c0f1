/*
 * Wraps the Windows Credential Manager functions of advapi32 so that stored credentials can be
 * read, written, deleted and listed as managed objects. SavedCredential converts between its
 * properties and the native CREDENTIAL layout through toManagedCred and toNativeCred, and frees
 * the native memory in finally blocks after each call. SavedCredentialUtil builds store keys from
 * an integration type and URL, optionally followed by a pipe and a user name. It exchanges
 * NetworkCredential objects with the store and writes them with local-machine persistence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.Core.Network;

namespace Renlerio.MPC.WinApps.Common.Utility
{

    [DebuggerDisplay("{TargetName}")]
    public sealed class SavedCredential : IDiagnosticOutputable 
    {
        #region constants

        /// <summary>
        /// Upper limit on target name length in characters; WriteSavedCredential rejects longer
        /// keys before calling the native API.
        /// </summary>
        public const int CRED_MAX_GENERIC_TARGET_NAME_LENGTH = 32767;

        /// <summary>
        /// Upper limit on the password blob in bytes; because passwords are stored as UTF-16, 256
        /// characters (512 bytes) pass and 257 characters (514 bytes) are rejected in
        /// WriteSavedCredential.
        /// </summary>
        public const int CRED_MAX_CREDENTIAL_BLOB_SIZE = 512;

        #endregion constants

        #region properties

        public string TargetName { get; private set; }

        public CRED_TYPE CredentialType { get; private set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public CRED_PERSIST Persistence { get; set; }

        /// <summary>
        /// A FILETIME value packed into 64 bits; it is set only when a credential is read from the
        /// store, so instances built in code keep 0.
        /// </summary>
        public ulong LastWritten_FileTimeTicks { get; private set; }

        #endregion properties


        #region constructor/factory methods

        public SavedCredential(string targetName, CRED_TYPE credentialType)
        {
            this.TargetName = targetName;
            this.CredentialType = credentialType;
            // New instances default to no persistence; WriteSavedCredential overrides this with
            // LOCAL_MACHINE before writing.
            this.Persistence = CRED_PERSIST.NONE;
        }

        public static SavedCredential Read(string targetName, CRED_TYPE credentialType)
        {
            SavedCredential savedCredential = null;

            IntPtr nativeCredentialPtr = IntPtr.Zero;

            try
            {
                bool success = NativeMethods.CredRead(targetName, credentialType, 0, out nativeCredentialPtr);
                // The last error must be read directly after the P/Invoke call (declared with
                // SetLastError) because later calls can overwrite it.
                int lastError = Marshal.GetLastWin32Error();
                if (success)
                {
                    // The native struct is copied into managed memory, including its strings,
                    // before the finally block frees the native buffer, so the returned object
                    // does not depend on that buffer.
                    NativeMethods.Credential cred = (NativeMethods.Credential)Marshal.PtrToStructure(nativeCredentialPtr, typeof(NativeMethods.Credential));

                    savedCredential = toManagedCred(cred);
                }
                else
                {
                    // The numeric error is cast to ErrorCode only for the message text; codes not
                    // named in that enum print as their number.
                    throw new Win32Exception(lastError, String.Format("Error {0} calling CredRead API function for targetName=\"{1}\", credentialType={2}", ((ErrorCode)lastError).ToString(), targetName, credentialType.ToString()));
                }
            }
            catch (Win32Exception wix)
            {
                // 1168 is ERROR_NOT_FOUND; a missing target surfaces to callers as
                // KeyNotFoundException rather than Win32Exception.
                if (wix.NativeErrorCode == 1168)
                {
                    throw new KeyNotFoundException("Specified target does not exist", wix);
                }
                throw;
            }
            finally
            {
                if (!(nativeCredentialPtr.Equals(IntPtr.Zero)))
                {
                    // Memory returned by CredRead is owned by the credential API and has to be
                    // released with CredFree, not with Marshal.FreeHGlobal.
                    NativeMethods.CredFree(nativeCredentialPtr);
                    nativeCredentialPtr = IntPtr.Zero;
                }
            }

            return savedCredential;
        }

        public static bool TryRead(string targetName, CRED_TYPE credentialType, out SavedCredential credential)
        {
            bool success = false;

            credential = null;

            IntPtr nativeCredentialPtr = IntPtr.Zero;

            try
            {
                success = NativeMethods.CredRead(targetName, credentialType, 0, out nativeCredentialPtr);
                int lastError = Marshal.GetLastWin32Error();
                if (success)
                {
                    NativeMethods.Credential cred = (NativeMethods.Credential)Marshal.PtrToStructure(nativeCredentialPtr, typeof(NativeMethods.Credential));

                    credential = toManagedCred(cred);
                }
                else
                {
                    ErrorCode errorCode = (ErrorCode)lastError;
                    // A missing target (ERROR_NOT_FOUND) does not throw; the method returns false
                    // with credential left null.
                    switch (errorCode)
                    {
                        case ErrorCode.ERROR_SUCCESS:
                            break;
                        case ErrorCode.ERROR_NOT_FOUND:
                            break;
                        default:
                            throw new Win32Exception(lastError, String.Format("Error {0} calling CredRead API function for targetName=\"{1}\", credentialType={2}", ((ErrorCode)lastError).ToString(), targetName, credentialType.ToString()));
                    }
                }
            }
            catch (Win32Exception wix)
            {
                if (wix.NativeErrorCode == 1168)
                {
                    throw new KeyNotFoundException("Specified target does not exist", wix);
                }
            }
            finally
            {
                if (!(nativeCredentialPtr.Equals(IntPtr.Zero)))
                {
                    NativeMethods.CredFree(nativeCredentialPtr);
                    nativeCredentialPtr = IntPtr.Zero;
                }
            }

            return success;
        }

        public void Write()
        {
            // toNativeCred allocates unmanaged memory for the password blob, which the finally
            // block below releases whether or not the write succeeds.
            NativeMethods.Credential nativeCredential = toNativeCred(this);

            try
            {
                bool success = NativeMethods.CredWrite(ref nativeCredential, 0);
                int lastError = Marshal.GetLastWin32Error();
                if (!success)
                {
                    throw new Win32Exception(lastError, String.Format("Error {0} calling CredWrite API function for targetName=\"{1}\", credentialType={2}", ((ErrorCode)lastError).ToString(), TargetName, CredentialType.ToString()));
                }
            }
            finally
            {
                if (!(nativeCredential.CredentialBlob.Equals(IntPtr.Zero)))
                {
                    // The blob was allocated with AllocHGlobal in toNativeCred, so FreeHGlobal is
                    // the matching release call.
                    Marshal.FreeHGlobal(nativeCredential.CredentialBlob);
                }
            }
        }

        public void Delete()
        {
            // The record is matched by TargetName and CredentialType together, so deleting with a
            // different type leaves a record of the same name in place.
            bool success = NativeMethods.CredDelete(TargetName, CredentialType, 0);
            int lastError = Marshal.GetLastWin32Error();
            if (!success)
            {
                throw new Win32Exception(lastError, String.Format("Error {0} calling CredDelete API function for targetName=\"{1}\", credentialType={2}", ((ErrorCode)lastError).ToString(), TargetName, CredentialType.ToString()));
            }
        }

        public static SavedCredential[] Enumerate(string targetNameFilter)
        {
            SavedCredential[] savedCredList = null;

            IntPtr nativeCredentialsPtr = IntPtr.Zero;

            try
            {
                int count;

                // On success the API returns an array of pointers to CREDENTIAL structs, not an
                // array of the structs themselves.
                bool success = NativeMethods.CredEnumerate(targetNameFilter, 0, out count, out nativeCredentialsPtr);
                int lastError = Marshal.GetLastWin32Error();
                if (success)
                {
                    savedCredList = new SavedCredential[count];

                    // The size of an IntPtr: 4 in a 32-bit process, 8 in a 64-bit one.
                    int ptrSize = Marshal.SizeOf(nativeCredentialsPtr);

                    for (int i = 0; i < count; i++)
                    {
                        // Steps through the pointer array; in a 64-bit process element 2 sits at
                        // base + 8 * 2 = base + 16, and each element is then dereferenced to reach
                        // its struct.
                        IntPtr nativeCredAddr = ptrSize == 4 ? new IntPtr(nativeCredentialsPtr.ToInt32() + ptrSize * i) : new IntPtr(nativeCredentialsPtr.ToInt64() + ptrSize * i);
                        IntPtr nativeCredPtr = Marshal.ReadIntPtr(nativeCredAddr);
                        NativeMethods.Credential cred = (NativeMethods.Credential)Marshal.PtrToStructure(nativeCredPtr, typeof(NativeMethods.Credential));

                        savedCredList[i] = toManagedCred(cred);
                    }
                }
                else
                {
                    ErrorCode errorCode = (ErrorCode)lastError;
                    switch (errorCode)
                    {
                        case ErrorCode.ERROR_NOT_FOUND:
                            // Finding no matching credentials gives an empty array rather than
                            // null or an exception.
                            savedCredList = new SavedCredential[0];
                            break;
                        default:
                            throw new Win32Exception(lastError, String.Format("Error {0} calling CredEnumerate API function for targetFilter=\"{1}\"", errorCode.ToString(), targetNameFilter));
                    }
                }
            }
            finally
            {
                if (!(nativeCredentialsPtr.Equals(IntPtr.Zero)))
                {
                    // A single CredFree on the array pointer releases the array and the structs it
                    // points to.
                    NativeMethods.CredFree(nativeCredentialsPtr);
                    nativeCredentialsPtr = IntPtr.Zero;
                }
            }

            return savedCredList;
        }

        public NetworkCredential ToNetworkCredential()
        {
            return ToNetworkCredential(this);
        }

        public static NetworkCredential ToNetworkCredential(SavedCredential savedCredential)
        {
            // The stored UserName goes into the NetworkCredential unchanged, with no separate
            // domain.
            return (new NetworkCredential(savedCredential.UserName, savedCredential.Password));
        }

        public static SavedCredential FromNetworkCredential(NetworkCredential networkCredential, string targetName, CRED_TYPE credentialType)
        {
            // UserName comes from GetDomainAndUserName on the network credential, so the stored
            // name can carry the domain part that ToNetworkCredential later passes back as one
            // string.
            return (new SavedCredential(targetName, credentialType)
            {
                UserName = networkCredential.GetDomainAndUserName(),
                Password = networkCredential.Password
            });
        }

        #endregion constructor/factory methods

        #region private methods
        private static SavedCredential toManagedCred(NativeMethods.Credential nativeCred)
        {
            // The blob size is in bytes; a zero size with a null blob pointer leaves an empty
            // array and an empty password.
            byte[] secretBlob = new byte[(int)nativeCred.CredentialBlobSize];

            if (nativeCred.CredentialBlob != IntPtr.Zero)
            {
                Marshal.Copy(nativeCred.CredentialBlob, secretBlob, 0, (int)nativeCred.CredentialBlobSize);
            }

            // The blob is decoded as UTF-16, matching the encoding toNativeCred uses when writing.
            string secret = Encoding.Unicode.GetString(secretBlob);

            // Joins the two 32-bit FILETIME halves; high 1 and low 5 give (1 << 32) | 5 =
            // 4294967301.
            ulong lastModified = ((ulong)nativeCred.LastWritten.dwHighDateTime << 32) | (ulong)(nativeCred.LastWritten.dwLowDateTime);

            SavedCredential cred = new SavedCredential(nativeCred.TargetName, nativeCred.Type)
            {
                UserName = nativeCred.UserName,
                Password = secret,
                Persistence = nativeCred.Persist,
                LastWritten_FileTimeTicks = lastModified
            };

            return cred;
        }

        private static NativeMethods.Credential toNativeCred(SavedCredential credential)
        {
            // Encoding.GetBytes throws on a null string, so a credential needs a non-null Password
            // before Write.
            byte[] secretBytes = Encoding.Unicode.GetBytes(credential.Password);

            // Marshal.SizeOf of a byte is 1, so the blob size equals the byte count; a 4-character
            // password gives 8 bytes.
            int credBlobSize = (secretBytes.Length > 0) ? (Marshal.SizeOf(secretBytes[0]) * secretBytes.Length) : 0;

            // The caller owns this allocation and must free it; Write does so in its finally
            // block.
            IntPtr credBlobPtr = Marshal.AllocHGlobal(credBlobSize);

            Marshal.Copy(secretBytes, 0, credBlobPtr, secretBytes.Length);

            NativeMethods.Credential nativeCred = new NativeMethods.Credential()
            {
                Type = credential.CredentialType,
                TargetName = credential.TargetName,
                CredentialBlobSize = (UInt32)credBlobSize,
                CredentialBlob = credBlobPtr,
                Persist = credential.Persistence,
                UserName = credential.UserName,
            };

            return nativeCred;
        }

        #endregion private methods

        #region IDiagnosticOutputable Members

        public string ToDebugString(string linePrefix = "")
        {
            // Five properties are printed, each on its own line with the given prefix; Password is
            // left out of the output.
            return String.Format("{0}{1}TargetName: {2}{0}" +
                                 "{1}CredentialType: {3}{0}" +
                                 "{1}Persistence: {4}{0}" +
                                 "{1}UserName: {5}{0}" +
                                 "{1}LastWritten_FileTimeTicks: {6}",
                                 Environment.NewLine,
                                 linePrefix,
                                 Diag.StringInfo(TargetName),
                                 Diag.EnumInfo<CRED_TYPE>(CredentialType),
                                 Diag.EnumInfo<CRED_PERSIST>(Persistence),
                                 Diag.StringInfo(UserName),
                                 LastWritten_FileTimeTicks.ToString());
        }

        #endregion IDiagnosticOutputable Members

        #region type definitions (enumerations/structures)

        public enum CRED_TYPE : uint
        {
            GENERIC = 1,
            DOMAIN_PASSWORD = 2,
            DOMAIN_CERTIFICATE = 3,
            DOMAIN_VISIBLE_PASSWORD = 4,
            GENERIC_CERTIFICATE = 5,
            DOMAIN_EXTENDED = 6,
            MAXIMUM = 7,
            /// <summary>
            /// Equals 7 + 1000 = 1007.
            /// </summary>
            MAXIMUM_EX = (MAXIMUM + 1000)
        }

        public enum CRED_PERSIST : uint
        {
            NONE = 0,
            SESSION = 1,
            LOCAL_MACHINE = 2,
            ENTERPRISE = 3
        }

        /// <summary>
        /// Private names for Win32 error numbers, used to choose branches and to format exception
        /// messages.
        /// </summary>
        private enum ErrorCode : int
        {
            ERROR_SUCCESS = 0,

            ERROR_NO_SUCH_LOGON_SESSION = 1312,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_INVALID_FLAGS = 1004,

            ERROR_BAD_USERNAME = 2202,
            ERROR_NOT_FOUND = 1168,
            ERROR_SERVICE_NOT_ACTIVE = 1062,
            ERROR_OUTOFMEMORY = 14,

            ERROR_NO_MATCH = 1169,
            ERROR_ALREADY_EXISTS = 183,
            ERROR_TRUST_FAILURE = 1790,
            ERROR_INTERNAL_ERROR = 1359,
            ERROR_NOT_SUPPORTED = 50,
            ERROR_MORE_DATA = 234
        }

        #endregion type definitions (enumerations/structures)

        #region native methods

        [SuppressUnmanagedCodeSecurity]
        private static class NativeMethods
        {
            /// <summary>
            /// Field order and types follow the native CREDENTIAL layout with sequential
            /// marshaling; reordering or retyping a field breaks reading and writing.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            internal struct Credential
            {
                public UInt32 Flags;
                public CRED_TYPE Type;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string TargetName;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string Comment;
                public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
                /// <summary>
                /// Length of CredentialBlob in bytes, not characters.
                /// </summary>
                public UInt32 CredentialBlobSize;
                public IntPtr CredentialBlob;
                public CRED_PERSIST Persist;
                public UInt32 AttributeCount;
                public IntPtr CredAttribute;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string TargetAlias;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string UserName;
            }

            /// <summary>
            /// The W entry points are paired with CharSet.Unicode so that strings are marshaled as
            /// UTF-16.
            /// </summary>
            [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CredWriteW")]
            internal static extern bool CredWrite([In] ref Credential credential, [In] UInt32 flags);

            [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CredReadW")]
            internal static extern bool CredRead(string target, CRED_TYPE type, int reservedFlag, out IntPtr credentialPtr);

            [DllImport("Advapi32.dll", SetLastError = true, EntryPoint = "CredFree")]
            internal static extern bool CredFree([In] IntPtr cred);

            [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CredDeleteW")]
            internal static extern bool CredDelete(string target, CRED_TYPE type, int flags);

            [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CredEnumerateW")]
            internal static extern bool CredEnumerate(string filter, int flags, out int count, out IntPtr pCredentials);
        }
        #endregion native methods
    }

    public static class SavedCredentialUtil
    {
        /// <summary>
        /// Reads a single saved credential from the Windows Credential Manager
        /// </summary>
        /// <param name="integrationType"></param>
        /// <param name="integrationUrl"></param>
        /// <param name="savedCredKey"></param>
        /// <param name="networkCredential"></param>
        /// <returns>True if the specified credential is successfully read false otherwise</returns>
        public static bool TryReadSavedCredential(string integrationType, string integrationUrl, out string savedCredKey, out NetworkCredential networkCredential)
        {
            // The key has no user part, so it never matches the pipe-separated keys that
            // WriteMultiSavedCredential writes.
            savedCredKey = makeSavedCredKey(integrationType, integrationUrl);

            bool success = SavedCredential.TryRead(savedCredKey, SavedCredential.CRED_TYPE.GENERIC, out var savedCred);

            // On failure the out value is null, while savedCredKey is still set for the caller.
            networkCredential = success ? savedCred.ToNetworkCredential() : null;

            return success;
        }

        /// <summary>
        /// Reads multiple saved credentials (support to maintain connection definitions capable of containing multiple sets of credentials per connection)
        /// from the Windows Credential Manager
        /// </summary>
        /// <param name="integrationType"></param>
        /// <param name="integrationUrl"></param>
        /// <returns></returns>
        public static NetworkCredential[] ReadMultiSavedCredentials(string integrationType, string integrationUrl)
        {
            NetworkCredential[] networkCreds = null;

            // This produces a key like "Renlerio_Nav_server1|*", which matches every per-user key
            // for that integration. The single-credential key has no "|", so it is not matched.
            string savedCredKey = makeSavedCredKey(integrationType, integrationUrl, "*");

            var allSavedCreds = SavedCredential.Enumerate(savedCredKey);

            // Enumerate returns an empty array when nothing matches, so in that case the result is
            // an empty array rather than null.
            if (allSavedCreds != null)
            {
                // Only GENERIC records are kept, ordered with the most recently written first by
                // the packed FILETIME value.
                networkCreds = allSavedCreds.Where(c => c.CredentialType == SavedCredential.CRED_TYPE.GENERIC).OrderByDescending(c => c.LastWritten_FileTimeTicks).Select(c => c.ToNetworkCredential()).ToArray();
            }

            return networkCreds;
        }

        /// <summary>
        /// Write a single saved credential to the Windows Credential Manager
        /// </summary>
        /// <param name="savedCredKey"></param>
        /// <param name="credential"></param>
        public static void WriteSavedCredential(string savedCredKey, System.Net.NetworkCredential credential)
        {
            var savedCred = SavedCredential.FromNetworkCredential(credential, savedCredKey, SavedCredential.CRED_TYPE.GENERIC);

            // A null or empty key skips the length check, and no exception is raised here for it.
            if (!String.IsNullOrEmpty(savedCred.TargetName) && savedCred.TargetName.Length > SavedCredential.CRED_MAX_GENERIC_TARGET_NAME_LENGTH)
            {
                throw new InvalidOperationException(String.Format("Length of specified credential target name ({0}) exceeds maximum length ({1}):  {2}", savedCred.TargetName.Length, SavedCredential.CRED_MAX_GENERIC_TARGET_NAME_LENGTH, savedCred.TargetName));
            }

            // The limit applies to the UTF-16 byte count, two bytes per character for most text,
            // not to the character count.
            if (!String.IsNullOrEmpty(savedCred.Password) && Encoding.Unicode.GetByteCount(credential.Password) > SavedCredential.CRED_MAX_CREDENTIAL_BLOB_SIZE)
            {
                throw new InvalidOperationException(String.Format("Byte length of specified password ({0}) exceeds maximum length ({1})", Encoding.Unicode.GetByteCount(credential.Password), SavedCredential.CRED_MAX_CREDENTIAL_BLOB_SIZE));
            }

            // Set after the checks so that only credentials that pass both limits are written with
            // local-machine persistence.
            savedCred.Persistence = SavedCredential.CRED_PERSIST.LOCAL_MACHINE;

            // Any failure from the native write surfaces as Win32Exception from Write.
            savedCred.Write();
        }

        public static void WriteMultiSavedCredential(string integrationType, string integrationUrl, string userName, NetworkCredential credential)
        {
            // For type Nav, URL server1 and user bob, the key is "Renlerio_Nav_server1|bob", which
            // the wildcard in ReadMultiSavedCredentials matches.
            string savedCredKey = makeSavedCredKey(integrationType, integrationUrl, userName);

            WriteSavedCredential(savedCredKey, credential);
        }

        private static string makeSavedCredKey(string integrationType, string integrationUrl)
        {
            // For type "Nav" and URL "server1", the key is "Renlerio_Nav_server1".
            return ("Renlerio_" + integrationType + "_" + integrationUrl);
        }

        private static string makeSavedCredKey(string integrationType, string integrationUrl, string userName)
        {
            // Adds a pipe and the user name to the base key, keeping per-user entries apart from
            // the single-credential key.
            return (makeSavedCredKey(integrationType, integrationUrl) + "|" + userName);
        }
    }
}
