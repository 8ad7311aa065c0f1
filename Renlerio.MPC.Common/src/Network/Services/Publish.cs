namespace Renlerio.MPC.Common.Network.Services
{
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", ConfigurationName="Renlerio.MPC.Common.Network.Services.IPublish")]
    public interface IPublish
    {
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/VerifyTargetSite", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/VerifyTargetSiteResponse")]
        VerifyTargetSiteResults VerifyTargetSite(VerifyTargetSiteParameters request);

        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetIntegrationInfo", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetIntegrationInfoResponse")]
        GetIntegrationInfoResults GetIntegrationInfo();

        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetPublishedInfo", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetPublishedInfoResponse")]
        GetPublishedInfoResults GetPublishedInfo(GetPublishedInfoParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetPublishArchive", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetPublishArchiveResponse")]
        GetPublishArchiveResults GetPublishArchive(GetPublishArchiveParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/Publish", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/PublishResponse")]
        OperationStatus Publish(PublishParameters request);

        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/PublishSynchronous", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/PublishSynchronousResponse")]
        PublishResult PublishSynchronous(PublishParameters request);

        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/Unpublish", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/UnpublishResponse")]
        OperationStatus Unpublish(UnpublishParameters request);

        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/UnpublishSynchronous", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/UnpublishSynchronousResponse")]
        PublishResult UnpublishSynchronous(UnpublishParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetLogs", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetLogsResponse")]
        GetLogsResults GetLogs(LogParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/ClearLogs", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/ClearLogsResponse")]
        ClearLogsResponse ClearLogs(LogParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/DataMaint", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/DataMaintResponse")]
        OperationStatus DataMaint(DataMaintParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetConfigs", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetConfigsResponse")]
        GetConfigsResults GetConfigs(GetConfigsParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/SaveConfig", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/SaveConfigResponse")]
        SaveConfigResponse SaveConfig(SaveConfigParameters request);

        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetDirectoryEntry", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetDirectoryEntryResponse")]
        GetDirectoryEntryResults GetDirectoryEntry(GetDirectoryEntryParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/FileExists", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/FileExistsResponse")]
        GetFileExistsResults FileExists(GetFileExistsParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/UploadFile", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/UploadFileResponse")]
        UploadFileResponse UploadFile(UploadFileParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetAvailableFiles", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetAvailableFilesResponse")]
        GetAvailableFilesResults GetAvailableFiles(GetAvailableFilesParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/DownloadFiles", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/DownloadFilesResponse")]
        DownloadFilesResults DownloadFiles(DownloadFilesParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/DeleteFiles", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/DeleteFilesResponse")]
        DeleteFilesResponse DeleteFiles(DeleteFilesParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/UploadFiles", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/UploadFilesResponse")]
        UploadFilesResponse UploadFiles(UploadFilesParameters request);
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetPublishSvcStatus", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetPublishSvcStatusResponse")]
        GetPublishSvcStatusResults GetPublishSvcStatus(GetPublishSvcStatusParameters request);
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", ConfigurationName="Renlerio.MPC.Common.Network.Services.IPublishRest")]
    public interface IPublishRest
    {
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublishRest/GetIntegrationInfoRest", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublishRest/GetIntegrationInfoRestResponse")]
        GetIntegrationInfoResults GetIntegrationInfoRest();
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublishRest/GetSettingsFile", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublishRest/GetSettingsFileResponse")]
        ConfigInfo GetSettingsFile();
        
        [OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublishRest/SaveSettingsFile", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublishRest/SaveSettingsFileResponse")]
        SaveSettingsConfigResults SaveSettingsFile(ConfigInfo settingsConfig);
    }
}
