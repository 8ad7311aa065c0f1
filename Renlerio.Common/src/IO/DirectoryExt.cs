using System.IO;
using System.Linq;

namespace Renlerio.Common.IO
{
    /// <summary>
    /// Emptying folders and deleting files by pattern. A folder that does not exist counts as empty
    /// and is left alone.
    /// </summary>
    public static class DirectoryExt
    {
        /// <summary> Deletes every file and subfolder in the folder; the folder itself stays. </summary>
        public static void Clear(string path)
        {
            Clear(path, DirectoryContents.All);
        }

        /// <summary> Deletes the files, the subfolders (with their contents) or both; the folder itself stays. </summary>
        public static void Clear(string path, DirectoryContents contents)
        {
            if (!Directory.Exists(path))
                return;

            if ((contents & DirectoryContents.Files) != 0)
                foreach (var file in Directory.GetFiles(path))
                    deleteFile(file);

            if ((contents & DirectoryContents.Directories) != 0)
                foreach (var dir in Directory.GetDirectories(path))
                    Directory.Delete(dir, true);
        }

        /// <summary>
        /// Deletes the files matching the pattern (e.g. "Global*.*"), with recursive also those in
        /// subfolders.
        /// </summary>
        public static void DeleteFiles(string path, string searchPattern, bool recursive = false)
        {
            if (!Directory.Exists(path))
                return;

            foreach (var file in Directory.GetFiles(path, searchPattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                deleteFile(file);
        }

        /// <summary> True when the folder holds no file and no subfolder. </summary>
        public static bool IsEmpty(string path)
        {
            return !Directory.Exists(path) || !Directory.EnumerateFileSystemEntries(path).Any();
        }

        /// <summary>
        /// The files of the folder matching the pattern; none when the folder does not exist or cannot
        /// be read.
        /// </summary>
        public static string[] SafeGetFiles(string path, string searchPattern)
        {
            try
            {
                return Directory.Exists(path) ? Directory.GetFiles(path, searchPattern) : new string[0];
            }
            catch (System.Exception ex) when (ex is IOException || ex is System.UnauthorizedAccessException || ex is System.ArgumentException)
            {
                return new string[0];
            }
        }

        /// <summary> A read-only file is made writable first, so it can be deleted. </summary>
        private static void deleteFile(string file)
        {
            File.SetAttributes(file, FileAttributes.Normal);
            File.Delete(file);
        }
    }
}
