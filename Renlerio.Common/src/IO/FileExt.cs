using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Renlerio.Common.Utility;

namespace Renlerio.Common.IO
{
    /// <summary>
    /// File checks that never throw for a bad path, text search in files, and file access rules.
    /// </summary>
    public static class FileExt
    {
        /// <summary> Lets everyone read, write and delete the file. </summary>
        public static FileSystemAccessRule EveryoneAllowModifyAccessRule =>
            new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.Modify, AccessControlType.Allow);

        /// <summary>
        /// True when the file exists. A null, empty or malformed path counts as missing; a missing
        /// file is logged as an error unless logErrorIfNotFound is false.
        /// </summary>
        public static bool SafeExists(this string filePath, bool logErrorIfNotFound = true)
        {
            bool exists;
            try
            {
                exists = !string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                exists = false;
            }

            if (!exists && logErrorIfNotFound)
                Log.WriteError("File not found: " + filePath);
            return exists;
        }

        /// <summary> True when the file's text contains the given text, ignoring case. </summary>
        public static bool ContainsText(this FileInfo file, string text)
        {
            return File.ReadAllText(file.FullName).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Adds the rule to the file's access control list. Returns false where the file system has
        /// no access control lists (the file is then left as it is).
        /// </summary>
        public static bool AddAccessRule(string filePath, FileSystemAccessRule rule)
        {
            try
            {
                FileSecurity security = File.GetAccessControl(filePath);
                security.AddAccessRule(rule);
                File.SetAccessControl(filePath, security);
                return true;
            }
            catch (Exception ex) when (ex is PlatformNotSupportedException || ex is NotSupportedException || ex is NotImplementedException)
            {
                return false;
            }
        }
    }
}
