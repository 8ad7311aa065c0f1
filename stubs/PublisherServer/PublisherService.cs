// Stands for the Publisher service's implementation of IPublish (see PublisherServer.cs). Site files,
// configuration files, publish archives and logs are files under the root folder; the published publish
// sets and the publish/unpublish/maintenance queue are kept in memory and worked off by a worker thread.
// A publish reads the publish set it carries from the archive's manifest (002's PublishSetArchiveFile).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Renlerio.MPC.Common.Network.Services;
using Renlerio.MPC.Utilities.Publish.Support;
using Renlerio.MPC.Utilities.Publish.Support.Archive;

namespace Renlerio.Stubs.PublisherServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public sealed class PublisherService : IPublish, IDisposable
    {
        private sealed class Operation
        {
            public string Kind;
            public Guid PublishSetGuid;
            public byte[] Archive;
            public bool PurgeAll;
            public QueuedItem Item;
            public PublishResult Result;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        }

        private readonly object _lock = new object();
        private readonly List<PublishedData> _published = new List<PublishedData>();
        private readonly Queue<Operation> _queue = new Queue<Operation>();
        private readonly Thread _worker;
        private Operation _current;
        private volatile bool _stopping;

        public string RootDirectory { get; }
        public string ConfigDirectory => Path.Combine(RootDirectory, "config");
        public string FilesDirectory => Path.Combine(RootDirectory, "files");
        public string ArchiveDirectory => Path.Combine(RootDirectory, "publish");
        public string LogDirectory => Path.Combine(RootDirectory, "logs");

        /// <summary> What GetIntegrationInfo answers: the host system the site is set up for. </summary>
        public GetIntegrationInfoResults IntegrationInfo { get; set; } = new GetIntegrationInfoResults { IntegrationType = "None" };
        public string DatabaseName { get; set; } = "RenlerioConfigurator";
        public string DatabaseVersion { get; set; } = "1.0";
        public LicenseInfo License { get; set; }

        public PublisherService(string rootDirectory)
        {
            RootDirectory = Path.GetFullPath(rootDirectory ?? throw new ArgumentNullException(nameof(rootDirectory)));
            foreach (var dir in new[] { ConfigDirectory, FilesDirectory, ArchiveDirectory, LogDirectory })
                Directory.CreateDirectory(dir);
            _worker = new Thread(work) { IsBackground = true, Name = "Publisher queue" };
            _worker.Start();
        }

        #region Publish queue

        private OperationStatus enqueue(Operation op)
        {
            lock (_lock)
            {
                op.Item = new QueuedItem { QueuedDateTime = DateTime.UtcNow };
                _queue.Enqueue(op);
                Monitor.PulseAll(_lock);
                return new OperationStatus(_queue.Count + (_current != null ? 1 : 0), _current?.Item);
            }
        }

        private PublishResult runNow(Operation op)
        {
            enqueue(op);
            op.Done.Wait();
            return op.Result;
        }

        private void work()
        {
            while (true)
            {
                Operation op;
                lock (_lock)
                {
                    while (_queue.Count == 0 && !_stopping)
                        Monitor.Wait(_lock);
                    if (_stopping)
                        return;
                    op = _current = _queue.Dequeue();
                    op.Item.BeginProcessingDateTime = DateTime.UtcNow;
                }
                try
                {
                    op.Result = process(op);
                }
                catch (Exception ex)
                {
                    log($"{op.Kind} {op.PublishSetGuid} failed: {ex.Message}");
                    op.Result = new PublishResult { PublishStatus = PublishStatus.Error, Message = ex.Message };
                }
                lock (_lock)
                    _current = null;
                op.Done.Set();
            }
        }

        private PublishResult process(Operation op)
        {
            switch (op.Kind)
            {
                case "Publish":
                    if (op.Archive == null || op.Archive.Length == 0)
                        throw new InvalidDataException("The publish archive is empty.");
                    var manifest = readManifest(op.Archive);
                    op.PublishSetGuid = manifest.TargetInfo.Ident.PublishSetGuid;
                    File.WriteAllBytes(archivePath(op.PublishSetGuid), op.Archive);
                    lock (_lock)
                    {
                        if (op.PurgeAll)
                            _published.Clear();
                        _published.RemoveAll(p => p.PublishSetId == op.PublishSetGuid);
                        _published.Add(new PublishedData
                        {
                            PublishSetId = op.PublishSetGuid,
                            Name = manifest.TargetInfo.Ident.PublishSetName,
                            DatePublished = DateTime.UtcNow,
                            PublishedBy = manifest.SourceIdentifier.UserName,
                            PublishedFrom = manifest.SourceIdentifier.MachineName,
                            SourceDbName = manifest.SourceIdentifier.DbConnectionString,
                            PublishRequired = false
                        });
                        if (!string.IsNullOrEmpty(manifest.TargetInfo.TargetDbVersion))
                            DatabaseVersion = manifest.TargetInfo.TargetDbVersion;
                    }
                    log($"Published {op.PublishSetGuid} {manifest.TargetInfo.Ident.PublishSetName} ({op.Archive.Length} bytes).");
                    return new PublishResult { PublishStatus = PublishStatus.Success, Message = $"Publish set {manifest.TargetInfo.Ident.PublishSetName} ({op.PublishSetGuid}) published." };
                case "Unpublish":
                    int removed;
                    lock (_lock)
                        removed = op.PurgeAll ? clearPublished() : _published.RemoveAll(p => p.PublishSetId == op.PublishSetGuid);
                    if (!op.PurgeAll && File.Exists(archivePath(op.PublishSetGuid)))
                        File.Delete(archivePath(op.PublishSetGuid));
                    log($"Unpublished {(op.PurgeAll ? "all publish sets" : op.PublishSetGuid.ToString())} ({removed} removed).");
                    return removed > 0
                        ? new PublishResult { PublishStatus = PublishStatus.Success, Message = $"{removed} publish set(s) unpublished." }
                        : new PublishResult { PublishStatus = PublishStatus.Cancelled, Message = $"Publish set {op.PublishSetGuid} is not published." };
                default:
                    bool known;
                    lock (_lock)
                        known = _published.Any(p => p.PublishSetId == op.PublishSetGuid);
                    log($"Data maintenance of {op.PublishSetGuid}: {(known ? "done" : "publish set not published")}.");
                    return new PublishResult { PublishStatus = known ? PublishStatus.Success : PublishStatus.Cancelled, Message = op.Kind };
            }
        }

        private int clearPublished()
        {
            var count = _published.Count;
            foreach (var p in _published)
                File.Delete(archivePath(p.PublishSetId));
            _published.Clear();
            return count;
        }

        private string archivePath(Guid publishSetGuid) => Path.Combine(ArchiveDirectory, publishSetGuid.ToString("D") + ".publish");

        /// <summary> The manifest of a publish archive; a file that is no publish archive is refused (ArgumentException). </summary>
        private PublishManifest readManifest(byte[] archive)
        {
            var received = Path.Combine(ArchiveDirectory, Guid.NewGuid().ToString("N") + ".received");
            File.WriteAllBytes(received, archive);
            try
            {
                return PublishSetArchiveFile.ExtractPublishManifest(received);
            }
            finally
            {
                File.Delete(received);
            }
        }

        /// <summary>
        /// The publish set of an unpublish or maintenance request: 001's contract sends it as PublishSetGuid, 004's
        /// (which 002's PubServiceUtil uses) as the PublishSetId header.
        /// </summary>
        private static Guid publishSetOf(Guid publishSetGuid)
        {
            var headers = OperationContext.Current?.IncomingMessageHeaders;
            int index = publishSetGuid != Guid.Empty || headers == null ? -1 : headers.FindHeader("PublishSetId", "http://services.renlerio.com/2011/07/publisher");
            return index >= 0 ? headers.GetHeader<Guid>(index) : publishSetGuid;
        }

        private static byte[] readAll(Stream stream)
        {
            if (stream == null)
                return null;
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        #endregion

        #region Files

        /// <summary> The full path of a path relative to <paramref name="baseDir"/>; a path that leaves it is refused. </summary>
        private static string resolve(string baseDir, string relativePath)
        {
            var full = Path.GetFullPath(Path.Combine(baseDir, (relativePath ?? string.Empty).Replace('\\', '/').TrimStart('/')));
            var root = baseDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!(full + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.Ordinal))
                throw new FaultException($"The path '{relativePath}' is outside the site's files.");
            return full;
        }

        private string relative(string fullPath) => fullPath.Substring(FilesDirectory.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');

        private void saveFile(NewFileInfo fileInfo)
        {
            if (fileInfo == null || string.IsNullOrEmpty(fileInfo.File))
                throw new FaultException("No file given.");
            var extension = Path.GetExtension(fileInfo.File);
            if (fileInfo.Extensions != null && fileInfo.Extensions.Length > 0
                && !fileInfo.Extensions.Any(e => string.Equals(e.StartsWith(".") ? e : "." + e, extension, StringComparison.OrdinalIgnoreCase)))
                throw new FaultException($"The file '{fileInfo.File}' does not have one of the allowed extensions ({string.Join(", ", fileInfo.Extensions)}).");
            var path = resolve(FilesDirectory, fileInfo.File);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, fileInfo.Contents ?? new byte[0]);
            log($"Uploaded {fileInfo.File} ({fileInfo.Contents?.Length ?? 0} bytes).");
        }

        private DirectoryEntry directoryEntry(DirectoryInfo dir, ICollection<string> patterns)
        {
            var entries = dir.GetDirectories().OrderBy(d => d.Name, StringComparer.OrdinalIgnoreCase).Select(d => directoryEntry(d, patterns))
                .Concat((patterns.Count == 0 ? dir.GetFiles() : patterns.SelectMany(dir.GetFiles).Distinct(new FileNameComparer()))
                    .OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase)
                    .Select(f => new DirectoryEntry { Name = f.Name, Type = "File", FilePath = relative(f.FullName), FileSize = f.Length, LastModified = f.LastWriteTimeUtc }));
            return new DirectoryEntry { Name = dir.Name, Type = "Directory", FilePath = relative(dir.FullName), LastModified = dir.LastWriteTimeUtc, DirectoryEntries = entries.ToArray() };
        }

        private sealed class FileNameComparer : IEqualityComparer<FileInfo>
        {
            public bool Equals(FileInfo x, FileInfo y) => x.FullName == y.FullName;
            public int GetHashCode(FileInfo obj) => obj.FullName.GetHashCode();
        }

        private void log(string message)
        {
            lock (_lock)
                File.AppendAllText(Path.Combine(LogDirectory, "publisher.log"), $"{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
        }

        #endregion

        #region IPublish

        public VerifyTargetSiteResults VerifyTargetSite(VerifyTargetSiteParameters request)
        {
            var missing = new[] { ConfigDirectory, FilesDirectory, ArchiveDirectory }.Where(d => !Directory.Exists(d)).ToArray();
            return missing.Length == 0
                ? new VerifyTargetSiteResults($"The target site at {RootDirectory} is ready.", true)
                : new VerifyTargetSiteResults("Missing site folders: " + string.Join(", ", missing), false);
        }

        public GetIntegrationInfoResults GetIntegrationInfo() => IntegrationInfo;

        public GetPublishedInfoResults GetPublishedInfo(GetPublishedInfoParameters request)
        {
            lock (_lock)
                return new GetPublishedInfoResults { DatabaseName = DatabaseName, DatabaseVersion = DatabaseVersion, LicenseInfo = License, PublishedData = _published.ToArray() };
        }

        public GetPublishArchiveResults GetPublishArchive(GetPublishArchiveParameters request)
        {
            // The archive is named by its file name, or by the (1-based) number of the published publish set.
            string path = null;
            if (!string.IsNullOrEmpty(request.ArchiveName))
                path = resolve(ArchiveDirectory, Path.GetFileName(request.ArchiveName));
            else
                lock (_lock)
                    if (request.PublishSetId > 0 && request.PublishSetId <= _published.Count)
                        path = archivePath(_published[request.PublishSetId - 1].PublishSetId);
            if (path == null || !File.Exists(path))
                return new GetPublishArchiveResults { Status = "NotFound", PublishArchive = new MemoryStream() };
            var bytes = File.ReadAllBytes(path);
            return new GetPublishArchiveResults { ArchiveFilename = Path.GetFileName(path), Length = bytes.Length, Status = "OK", PublishArchive = new MemoryStream(bytes) };
        }

        public OperationStatus Publish(PublishParameters request) =>
            enqueue(new Operation { Kind = "Publish", Archive = readAll(request.PublishArchive), PurgeAll = request.PurgeAll });

        public PublishResult PublishSynchronous(PublishParameters request) =>
            runNow(new Operation { Kind = "Publish", Archive = readAll(request.PublishArchive), PurgeAll = request.PurgeAll });

        public OperationStatus Unpublish(UnpublishParameters request) =>
            enqueue(new Operation { Kind = "Unpublish", PublishSetGuid = publishSetOf(request.PublishSetGuid), PurgeAll = request.PurgeAll });

        public PublishResult UnpublishSynchronous(UnpublishParameters request) =>
            runNow(new Operation { Kind = "Unpublish", PublishSetGuid = publishSetOf(request.PublishSetGuid), PurgeAll = request.PurgeAll });

        public GetLogsResults GetLogs(LogParameters request)
        {
            var ms = new MemoryStream();
            string[] files;
            lock (_lock)
            {
                files = Directory.GetFiles(LogDirectory);
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                    foreach (var file in files)
                        using (var entry = zip.CreateEntry(Path.GetFileName(file)).Open())
                        using (var source = File.OpenRead(file))
                            source.CopyTo(entry);
            }
            ms.Position = 0;
            return new GetLogsResults(files.Length == 0 ? 0 : (int)ms.Length, files.Length, ms);
        }

        public ClearLogsResponse ClearLogs(LogParameters request)
        {
            lock (_lock)
                foreach (var file in Directory.GetFiles(LogDirectory))
                    File.Delete(file);
            return new ClearLogsResponse();
        }

        public OperationStatus DataMaint(DataMaintParameters request) =>
            enqueue(new Operation { Kind = "DataMaint" + (request.Compile ? " compile" : "") + (request.Optimize ? " optimize" : ""), PublishSetGuid = publishSetOf(request.PublishSetGuid) });

        public GetConfigsResults GetConfigs(GetConfigsParameters request) =>
            new GetConfigsResults(Directory.GetFiles(ConfigDirectory).OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .Select(f => new ConfigInfo { Name = Path.GetFileName(f), Contents = File.ReadAllText(f) }).ToArray());

        public SaveConfigResponse SaveConfig(SaveConfigParameters request)
        {
            if (request.Config == null || string.IsNullOrEmpty(request.Config.Name))
                throw new FaultException("No configuration file given.");
            File.WriteAllText(resolve(ConfigDirectory, Path.GetFileName(request.Config.Name)), request.Config.Contents ?? string.Empty);
            log($"Saved config {request.Config.Name}.");
            return new SaveConfigResponse();
        }

        public GetDirectoryEntryResults GetDirectoryEntry(GetDirectoryEntryParameters request)
        {
            var dir = new DirectoryInfo(resolve(FilesDirectory, request.RootDirectory));
            if (!dir.Exists)
                return new GetDirectoryEntryResults { DirectoryEntry = null };
            // Each filter's value is a file pattern (e.g. "*.png"); with no filters every file is listed.
            var patterns = (request.Filters ?? new Dictionary<string, string>()).Values.Where(v => !string.IsNullOrEmpty(v)).ToList();
            return new GetDirectoryEntryResults { DirectoryEntry = directoryEntry(dir, patterns) };
        }

        public GetFileExistsResults FileExists(GetFileExistsParameters request)
        {
            var file = new FileInfo(resolve(FilesDirectory, request.File));
            return file.Exists
                ? new GetFileExistsResults { FileName = relative(file.FullName), FileSize = (int)file.Length, FileLastModified = file.LastWriteTimeUtc }
                : new GetFileExistsResults { FileName = request.File, FileSize = 0, FileLastModified = null };
        }

        public UploadFileResponse UploadFile(UploadFileParameters request)
        {
            saveFile(request.FileInfo);
            return new UploadFileResponse();
        }

        public GetAvailableFilesResults GetAvailableFiles(GetAvailableFilesParameters request) =>
            new GetAvailableFilesResults(Directory.GetFiles(FilesDirectory, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .Select(f => new AvailableFile { Name = Path.GetFileName(f), SubPath = Path.GetDirectoryName(relative(f).Replace('/', Path.DirectorySeparatorChar))?.Replace(Path.DirectorySeparatorChar, '/') ?? string.Empty })
                .ToArray());

        public DownloadFilesResults DownloadFiles(DownloadFilesParameters request) =>
            new DownloadFilesResults((request.Files ?? new string[0]).Select(f => resolve(FilesDirectory, f)).Where(File.Exists)
                .Select(f => new NewFileInfo { File = relative(f), Contents = File.ReadAllBytes(f) }).ToArray());

        public DeleteFilesResponse DeleteFiles(DeleteFilesParameters request)
        {
            foreach (var path in (request.Files ?? new string[0]).Select(f => resolve(FilesDirectory, f)).Where(File.Exists))
            {
                File.Delete(path);
                log($"Deleted {relative(path)}.");
            }
            return new DeleteFilesResponse();
        }

        public UploadFilesResponse UploadFiles(UploadFilesParameters request)
        {
            foreach (var fileInfo in request.FileInfos ?? new NewFileInfo[0])
                saveFile(fileInfo);
            return new UploadFilesResponse();
        }

        public GetPublishSvcStatusResults GetPublishSvcStatus(GetPublishSvcStatusParameters request)
        {
            lock (_lock)
                return new GetPublishSvcStatusResults
                {
                    Status = _current != null ? PublishQueueStatus.Processing : _queue.Count > 0 ? PublishQueueStatus.Pending : PublishQueueStatus.Inactive,
                    QueuedOperations = _queue.Count,
                    CurrentPublishSetName = _current != null ? new[] { _current.PublishSetGuid.ToString() } : new string[0],
                    CurrentPublishSetStartDate = _current?.Item.BeginProcessingDateTime ?? DateTime.MinValue
                };
        }

        #endregion

        public void Dispose()
        {
            lock (_lock)
            {
                _stopping = true;
                Monitor.PulseAll(_lock);
            }
        }
    }
}
