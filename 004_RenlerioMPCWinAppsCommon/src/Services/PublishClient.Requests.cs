namespace Renlerio.MPC.WinApps.Common.Services
{
    /// <summary>
    /// The request-object forms of the operations PublisherServiceHelper calls, which the generated client
    /// offers only through its explicit IPublish implementation.
    /// </summary>
    public partial class PublishClient
    {
        public GetConfigsResults GetConfigs(GetConfigsParameters request) => ((IPublish)this).GetConfigs(request);

        public SaveConfigResponse SaveConfig(SaveConfigParameters request) => ((IPublish)this).SaveConfig(request);

        public GetDirectoryEntryResults GetDirectoryEntry(GetDirectoryEntryParameters request) => ((IPublish)this).GetDirectoryEntry(request);

        public GetFileExistsResults FileExists(GetFileExistsParameters request) => ((IPublish)this).FileExists(request);

        public UploadFileResponse UploadFile(UploadFileParameters request) => ((IPublish)this).UploadFile(request);
    }
}
