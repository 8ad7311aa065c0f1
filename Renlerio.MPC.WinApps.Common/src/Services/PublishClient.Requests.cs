/*
 * Each method below casts the client to IPublish and passes the request straight to that interface
 * method, returning its reply object as is; this part of the class keeps no state of its own.
 */
namespace Renlerio.MPC.WinApps.Common.Services
{
    /// <summary>
    /// The request-object forms of the operations PublisherServiceHelper and the publisher's PubServiceUtil call, which the generated client
    /// offers only through its explicit IPublish implementation.
    /// </summary>
    public partial class PublishClient
    {
        /// <summary>
        /// The reply's Configs header holds ConfigInfo items, each a file name and its text.
        /// </summary>
        public GetConfigsResults GetConfigs(GetConfigsParameters request) => ((IPublish)this).GetConfigs(request);

        /// <summary>
        /// SaveConfigResponse is an unwrapped message contract with no members, so a completed call
        /// returns no data; the same holds for UploadFile, ClearLogs, DeleteFiles and UploadFiles.
        /// </summary>
        public SaveConfigResponse SaveConfig(SaveConfigParameters request) => ((IPublish)this).SaveConfig(request);

        public GetDirectoryEntryResults GetDirectoryEntry(GetDirectoryEntryParameters request) => ((IPublish)this).GetDirectoryEntry(request);

        public GetFileExistsResults FileExists(GetFileExistsParameters request) => ((IPublish)this).FileExists(request);

        public UploadFileResponse UploadFile(UploadFileParameters request) => ((IPublish)this).UploadFile(request);

        public VerifyTargetSiteResults VerifyTargetSite(VerifyTargetSiteParameters request) => ((IPublish)this).VerifyTargetSite(request);

        public GetPublishedInfoResults GetPublishedInfo(GetPublishedInfoParameters request) => ((IPublish)this).GetPublishedInfo(request);

        /// <summary>
        /// Publish returns an OperationStatus, while PublishSynchronous below returns a
        /// PublishResult for the same PublishParameters.
        /// </summary>
        public OperationStatus Publish(PublishParameters request) => ((IPublish)this).Publish(request);

        public PublishResult PublishSynchronous(PublishParameters request) => ((IPublish)this).PublishSynchronous(request);

        public OperationStatus Unpublish(UnpublishParameters request) => ((IPublish)this).Unpublish(request);

        public PublishResult UnpublishSynchronous(UnpublishParameters request) => ((IPublish)this).UnpublishSynchronous(request);

        /// <summary>
        /// GetLogs and ClearLogs take the same LogParameters type.
        /// </summary>
        public GetLogsResults GetLogs(LogParameters request) => ((IPublish)this).GetLogs(request);

        public ClearLogsResponse ClearLogs(LogParameters request) => ((IPublish)this).ClearLogs(request);

        public OperationStatus DataMaint(DataMaintParameters request) => ((IPublish)this).DataMaint(request);

        public GetAvailableFilesResults GetAvailableFiles(GetAvailableFilesParameters request) => ((IPublish)this).GetAvailableFiles(request);

        /// <summary>
        /// The reply's FileInfos header holds NewFileInfo items, each with a file path, its
        /// extensions and its bytes.
        /// </summary>
        public DownloadFilesResults DownloadFiles(DownloadFilesParameters request) => ((IPublish)this).DownloadFiles(request);

        public DeleteFilesResponse DeleteFiles(DeleteFilesParameters request) => ((IPublish)this).DeleteFiles(request);

        public UploadFilesResponse UploadFiles(UploadFilesParameters request) => ((IPublish)this).UploadFiles(request);
    }
}
