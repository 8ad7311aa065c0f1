namespace Renlerio.MPC.WinApps.Common.Services;

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", ConfigurationName="Renlerio.MPC.WinApps.Common.Services.IPublish")]
public interface IPublish
{
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/VerifyTargetSite", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/VerifyTargetSiteResponse")]
    VerifyTargetSiteResults VerifyTargetSite(VerifyTargetSiteParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetIntegrationInfo", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetIntegrationInfoResponse")]
    GetIntegrationInfoResults GetIntegrationInfo();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetPublishedInfo", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetPublishedInfoResponse")]
    GetPublishedInfoResults GetPublishedInfo(GetPublishedInfoParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/Publish", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/PublishResponse")]
    OperationStatus Publish(PublishParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/PublishSynchronous", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/PublishSynchronousResponse")]
    PublishResult PublishSynchronous(PublishParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/Unpublish", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/UnpublishResponse")]
    OperationStatus Unpublish(UnpublishParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/UnpublishSynchronous", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/UnpublishSynchronousResponse")]
    PublishResult UnpublishSynchronous(UnpublishParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetLogs", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetLogsResponse")]
    GetLogsResults GetLogs(LogParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/ClearLogs", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/ClearLogsResponse")]
    ClearLogsResponse ClearLogs(LogParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/DataMaint", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/DataMaintResponse")]
    OperationStatus DataMaint(DataMaintParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetConfigs", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetConfigsResponse")]
    GetConfigsResults GetConfigs(GetConfigsParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/SaveConfig", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/SaveConfigResponse")]
    SaveConfigResponse SaveConfig(SaveConfigParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetDirectoryEntry", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetDirectoryEntryResponse")]
    GetDirectoryEntryResults GetDirectoryEntry(GetDirectoryEntryParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/FileExists", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/FileExistsResponse")]
    GetFileExistsResults FileExists(GetFileExistsParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/UploadFile", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/UploadFileResponse")]
    UploadFileResponse UploadFile(UploadFileParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/GetAvailableFiles", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/GetAvailableFilesResponse")]
    GetAvailableFilesResults GetAvailableFiles(GetAvailableFilesParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/DownloadFiles", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/DownloadFilesResponse")]
    DownloadFilesResults DownloadFiles(DownloadFilesParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/DeleteFiles", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/DeleteFilesResponse")]
    DeleteFilesResponse DeleteFiles(DeleteFilesParameters request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://services.renlerio.com/2011/07/publisher/IPublish/UploadFiles", ReplyAction="http://services.renlerio.com/2011/07/publisher/IPublish/UploadFilesResponse")]
    UploadFilesResponse UploadFiles(UploadFilesParameters request);
}
