/*
 * Opens or creates a single archive file on disk, adds files and comments to it, and extracts
 * entries into memory or onto disk. The file list is one List object shared with the header, so
 * adding to it also changes FileCount, and new items take the current count as their index. A
 * writer and a reader are created on first use over the same base stream. Every change first
 * passes CheckLocked, so once the header is locked, or comes from another archive version, only
 * reading still works.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Renlerio.Common.Archive
{
    public sealed class ArchiveFile : IDisposable
    {
        /// <summary>
        /// The version written into new headers; a header with any other version reports IsLocked.
        /// </summary>
        internal const int ArchiveVersion = 2;

        public const string DefaultExtension = @".archive";

        /// <summary>
        /// The same list object the header holds; positions in it match each item's Index.
        /// </summary>
        private readonly List<ArchiveFileItem> _files = new List<ArchiveFileItem>();
        private readonly string _archivePath;
        private readonly Stream _baseStream;
        private readonly ArchiveFileHeader _header;
        private readonly ArchiveFileMetadataSet _metadata;

        private ArchiveWriter _writer;
        private ArchiveReader _reader;

        #region [  C'tors  ]

        private ArchiveFile(Stream baseStream, ArchiveCompression compression, Guid identifier, ArchiveFileMetadataSet metadata, string archivePath)
        {
            _baseStream = baseStream;
            // _files is passed in, so the header sees every item that is added later.
            _header = new ArchiveFileHeader(ArchiveVersion, compression, identifier, _files, ArchiveFileHeader.HeaderFlags.None);
            _metadata = metadata;
            _archivePath = archivePath;
        }

        private ArchiveFile(Stream baseStream, ArchiveFileHeader header, ArchiveFileMetadataSet metadata, string archivePath)
        {
            _baseStream = baseStream;
            _header = header;
            _metadata = metadata;
            _archivePath = archivePath;

            // Adopts the header's list so items read from disk and items added later share one
            // list.
            _files = header.Files;
        }

        #endregion

        #region [  Open Methods  ]

        public static ArchiveFile Open(string archivePath, ArchiveCompression compression, Guid identifier)
        {
            // GetCallingAssembly sits in each public overload, so it returns the caller's
            // assembly, and relative paths resolve beside that assembly's file.
            var fullArchivePath = getFullArchivePath(Assembly.GetCallingAssembly(), archivePath);

            return openImpl(fullArchivePath, compression, identifier);
        }

        public static ArchiveFile Open(string archivePath, ArchiveCompression compression)
        {
            var fullArchivePath = getFullArchivePath(Assembly.GetCallingAssembly(), archivePath);

            return openImpl(fullArchivePath, compression, Guid.NewGuid());
        }

        public static ArchiveFile Open(string archivePath)
        {
            var fullArchivePath = getFullArchivePath(Assembly.GetCallingAssembly(), archivePath);


            // Defaults to GZip compression and a new identifier; both matter only when a new
            // archive is created.
            return openImpl(fullArchivePath, ArchiveCompression.GZip, Guid.NewGuid());
        }

        private static ArchiveFile openImpl(string archivePath, ArchiveCompression compression, Guid identifier)
        {
            // OpenOrCreate makes a missing file empty, and the null header that follows selects
            // the new-archive constructor.
            var baseStream = new FileStream(archivePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
            var metadataSet = new ArchiveFileMetadataSet();

            // The reader fills metadataSet with any stored metadata entries as it reads the
            // header.
            var header = ArchiveReader.ReadHeader(baseStream, ref metadataSet);

            // For an existing archive the stored header wins, and the compression and identifier
            // arguments are ignored.
            var archiveFile = (header == null)
                ? new ArchiveFile(baseStream, compression, identifier, metadataSet, archivePath)
                : new ArchiveFile(baseStream, header, metadataSet, archivePath);

            // Linked after construction because the set needs the archive to reach its reader when
            // it loads metadata lazily.
            metadataSet.SetArchiveFile(archiveFile);

            return archiveFile;
        }

        private static string getFullArchivePath(Assembly callingAsm, string archivePath)
        {
            var fullPath = archivePath;

            // Rooted paths are used as given; for example "data\a.archive" becomes that path
            // inside the calling assembly's folder.
            if (!Path.IsPathRooted(archivePath))
            {
                var folder = Path.GetDirectoryName(callingAsm.Location);
                fullPath = Path.Combine(folder, archivePath);
            }

            return fullPath;
        }

        #endregion

        #region [  Properties  ]

        public ArchiveFileHeader Header => _header;

        #endregion

        #region [  Lifetime Events  ]

        public void Close()
        {
            _baseStream.Close();
        }

        #endregion

        #region [  IDisposable Interface  ]

        public void Dispose()
        {
            Close();
            _baseStream.Dispose();
        }

        #endregion

        #region [  Metadata  ]

        public ArchiveFileMetadataSet Metadata => _metadata ?? new ArchiveFileMetadataSet();

        #endregion

        #region [  File  ]

        /// <summary>
        /// Locks the archive file, preventing  all future mutations to the file.
        /// </summary>
        public void LockArchive()
        {
            // Locking an already locked archive throws rather than rewriting the header.
            CheckLocked();

            // The flag is set in memory first so the header written next contains it.
            _header.SetHeaderFlag(ArchiveFileHeader.HeaderFlags.Locked);
            GetWriter().WriteArchiveHeader();
        }

        public void ExtractAll(string targetRootFolder)
        {
            // Creates _reader up front, because extractItemImpl uses the field directly and does
            // not create it.
            GetReader();

            foreach (var arcItem in this.EnumEntries())
            {
                extractItemToFileImpl(arcItem, targetRootFolder);
            }
        }

        #endregion

        #region [  Items  ]

        public IEnumerable<ArchiveFileItem> EnumEntries()
        {
            // Yields from the live list, so adding an item while this is being enumerated makes
            // List throw.
            foreach (var item in _files)
            {
                yield return item;
            }
        }

        public ArchiveFileItem ExtractItem(int index)
        {
            GetReader();
            // The index is the list position, which equals the Index given at Add; an out-of-range
            // value throws.
            return this.extractItemImpl(_files[index]);
        }

        public ArchiveFileItem ExtractItem(ArchiveFileItem item)
        {
            GetReader();
            return this.extractItemImpl(item);
        }

        private T extractItemImpl<T>(T item) where T : ArchiveFileItem
        {
            return (T)_reader.ReadItem(item);
        }

        public void ExtractItemToFile(int index, string targetRootFolder)
        {
            GetReader();
            extractItemToFileImpl(_files[index], targetRootFolder);
        }

        public void ExtractItemToFile(ArchiveFileItem item, string targetRootFolder)
        {
            GetReader();
            extractItemToFileImpl(item, targetRootFolder);
        }

        private void extractItemToFileImpl(ArchiveFileItem item, string targetRootFolder)
        {
            // Non-null contents mean the item was loaded before this call, and that state is
            // restored at the end.
            var isPopped = (item.Contents != null);

            if (!isPopped)
            {
                // The returned value is ignored; the write below reads item.Contents, so this step
                // must leave the contents on this same item.
                ExtractItem(item);
            }

            var targetPath = getExtractionPath(targetRootFolder, item.FileName);

            var absolutePath = Path.GetDirectoryName(targetPath);
            if (!Directory.Exists(absolutePath))
            {
                Directory.CreateDirectory(absolutePath);
            }

            File.WriteAllBytes(targetPath, item.Contents);

            if (!isPopped)
            {
                // Only contents loaded by this call are dropped, which frees the memory; contents
                // the caller loaded stay in place.
                item.ClearContents();
            }
        }

        private static string getExtractionPath(string targetRootFolder, string fileName)
        {
            // An empty root means the current directory.
            var rootFolder = Path.GetFullPath(string.IsNullOrEmpty(targetRootFolder) ? "." : targetRootFolder);
            // The trailing separator stops a root such as C:\out from matching C:\outside\x.txt.
            var rootPrefix = rootFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? rootFolder : rootFolder + Path.DirectorySeparatorChar;
            var targetPath = Path.GetFullPath(Path.Combine(rootFolder, fileName));

            // Rejects names that resolve outside the root; with root C:\out, "..\x.txt" resolves
            // to C:\x.txt and throws. A rooted name replaces the root in Path.Combine and faces
            // the same check.
            if (!targetPath.StartsWith(rootPrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException(@"The archive item path lies outside the target folder.");
            }

            return targetPath;
        }

        #endregion

        #region [  Archive  ]

        public string ArchivePath => _archivePath;

        public void Compact()
        {
            CheckLocked();
            throw new NotImplementedException(@"Compact not yet implemented.");
        }

        #endregion

        #region [  File Items  ]

        public ArchiveFileItem Add(string filePath)
        {
            return Add(filePath, string.Empty);
        }

        public ArchiveFileItem Add(string filePath, string rootPath)
        {
            CheckLocked();

            // Only the source file's name is kept, under rootPath; Add(@"C:\data\a.txt", "docs")
            // stores "docs\a.txt".
            var fileItem = new ArchiveFileItem(Path.Combine(rootPath, Path.GetFileName(filePath)), filePath)
            {
                // Taken before the list grows, so the first item gets 0 and the second gets 1,
                // matching their list positions.
                Index = _header.FileCount
            };

            _files.Add(fileItem);

            GetWriter().AppendItem(fileItem);

            return fileItem;
        }

        public void Add(ArchiveFileItem item)
        {
            CheckLocked();
            // Any Index the item already had is overwritten with its new list position.
            item.Index = _header.FileCount;
            _files.Add(item);
            GetWriter().AppendItem(item);
        }

        #endregion

        #region [  Metadata Items  ]

        public ArchiveComment AddComment(ArchiveFileItem item, string commentText, CommentAuthor author)
        {
            CheckLocked();

            var arcItemIndex = item.Index;

            // -1 means the item was never added to an archive, so the comment would have no valid
            // target.
            if (-1 == arcItemIndex)
            {
                throw new ArgumentException(@"The target archive item has yet not been catalogued.");
            }

            var archiveComment = new ArchiveComment(arcItemIndex, commentText, author);

            // The comment is written to the archive first and only then registered in the
            // in-memory metadata set.
            GetWriter().AppendItem(archiveComment);
            _metadata.AddMetadata(item, archiveComment);

            return archiveComment;
        }

        public ArchiveComment AddComment(string commentText, CommentAuthor author)
        {
            CheckLocked();

            // -1 is the archive-level key, so this comment belongs to the archive rather than to
            // one item.
            var archiveComment = new ArchiveComment(-1, commentText, author);

            GetWriter().AppendItem(archiveComment);
            _metadata.AddMetadata(archiveComment);

            return archiveComment;
        }

        #endregion

        #region [  Write/Read Facilitation  ]

        internal void CheckLocked()
        {
            // IsLocked is also true when the header version differs from ArchiveVersion, so
            // archives of another version cannot be changed.
            if (_header.IsLocked)
            {
                throw new ArgumentException(@"Prohibited attempt to change a locked archive.");
            }
        }

        internal ArchiveWriter GetWriter()
        {
            // Created once and reused; the writer and reader share _baseStream and _header.
            if (_writer == null)
            {
                _writer = new ArchiveWriter(_baseStream, _header);
            }

            return _writer;
        }

        internal ArchiveReader GetReader()
        {
            if (_reader == null)
            {
                _reader = new ArchiveReader(_baseStream, _header);
            }

            return _reader;
        }

        #endregion
    }
}
