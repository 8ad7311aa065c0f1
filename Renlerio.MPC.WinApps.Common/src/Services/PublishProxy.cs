namespace Renlerio.MPC.WinApps.Common.Services {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UploadFileParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class UploadFileParameters {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public NewFileInfo FileInfo;
        
        public UploadFileParameters() {
        }
        
        public UploadFileParameters(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, NewFileInfo FileInfo) {
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.FileInfo = FileInfo;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAvailableFilesParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class GetAvailableFilesParameters {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public bool RequestingDelete;
        
        public GetAvailableFilesParameters() {
        }
        
        public GetAvailableFilesParameters(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, bool RequestingDelete) {
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.RequestingDelete = RequestingDelete;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DownloadFilesParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class DownloadFilesParameters {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public string[] Files;
        
        public DownloadFilesParameters() {
        }
        
        public DownloadFilesParameters(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, string[] Files) {
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.Files = Files;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteFilesParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class DeleteFilesParameters {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public string[] Files;
        
        public DeleteFilesParameters() {
        }
        
        public DeleteFilesParameters(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, string[] Files) {
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.Files = Files;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UploadFilesParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class UploadFilesParameters {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public NewFileInfo[] FileInfos;
        
        public UploadFilesParameters() {
        }
        
        public UploadFilesParameters(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, NewFileInfo[] FileInfos) {
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.FileInfos = FileInfos;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class PublishClient : System.ServiceModel.ClientBase<IPublish>, IPublish {
        
        public PublishClient() {
        }
        
        public PublishClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PublishClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PublishClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PublishClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.VerifyTargetSiteResults Renlerio.MPC.WinApps.Common.Services.IPublish.VerifyTargetSite(Renlerio.MPC.WinApps.Common.Services.VerifyTargetSiteParameters request) {
            return base.Channel.VerifyTargetSite(request);
        }
        
        public string VerifyTargetSite(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, out bool Result) {
            Renlerio.MPC.WinApps.Common.Services.VerifyTargetSiteParameters inValue = new Renlerio.MPC.WinApps.Common.Services.VerifyTargetSiteParameters();
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            Renlerio.MPC.WinApps.Common.Services.VerifyTargetSiteResults retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).VerifyTargetSite(inValue);
            Result = retVal.Result;
            return retVal.Message;
        }
        
        public Renlerio.MPC.WinApps.Common.Services.GetIntegrationInfoResults GetIntegrationInfo() {
            return base.Channel.GetIntegrationInfo();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.GetPublishedInfoResults Renlerio.MPC.WinApps.Common.Services.IPublish.GetPublishedInfo(Renlerio.MPC.WinApps.Common.Services.GetPublishedInfoParameters request) {
            return base.Channel.GetPublishedInfo(request);
        }
        
        public string GetPublishedInfo(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, out string DatabaseVersion, out Renlerio.MPC.WinApps.Common.Services.LicenseInfo LicenseInfo, out Renlerio.MPC.WinApps.Common.Services.PublishedData[] PublishedData) {
            Renlerio.MPC.WinApps.Common.Services.GetPublishedInfoParameters inValue = new Renlerio.MPC.WinApps.Common.Services.GetPublishedInfoParameters();
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            Renlerio.MPC.WinApps.Common.Services.GetPublishedInfoResults retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).GetPublishedInfo(inValue);
            DatabaseVersion = retVal.DatabaseVersion;
            LicenseInfo = retVal.LicenseInfo;
            PublishedData = retVal.PublishedData;
            return retVal.DatabaseName;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.OperationStatus Renlerio.MPC.WinApps.Common.Services.IPublish.Publish(Renlerio.MPC.WinApps.Common.Services.PublishParameters request) {
            return base.Channel.Publish(request);
        }
        
        public int Publish(string[] NotificationRecipients, bool PurgeAll, string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, System.IO.Stream PublishArchive, out Renlerio.MPC.WinApps.Common.Services.QueuedItem RequestBeingProcessed) {
            Renlerio.MPC.WinApps.Common.Services.PublishParameters inValue = new Renlerio.MPC.WinApps.Common.Services.PublishParameters();
            inValue.NotificationRecipients = NotificationRecipients;
            inValue.PurgeAll = PurgeAll;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.PublishArchive = PublishArchive;
            Renlerio.MPC.WinApps.Common.Services.OperationStatus retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).Publish(inValue);
            RequestBeingProcessed = retVal.RequestBeingProcessed;
            return retVal.QueuePosition;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.PublishResult Renlerio.MPC.WinApps.Common.Services.IPublish.PublishSynchronous(Renlerio.MPC.WinApps.Common.Services.PublishParameters request) {
            return base.Channel.PublishSynchronous(request);
        }
        
        public string PublishSynchronous(string[] NotificationRecipients, bool PurgeAll, string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, System.IO.Stream PublishArchive, out Renlerio.MPC.WinApps.Common.Services.PublishStatus PublishStatus) {
            Renlerio.MPC.WinApps.Common.Services.PublishParameters inValue = new Renlerio.MPC.WinApps.Common.Services.PublishParameters();
            inValue.NotificationRecipients = NotificationRecipients;
            inValue.PurgeAll = PurgeAll;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.PublishArchive = PublishArchive;
            Renlerio.MPC.WinApps.Common.Services.PublishResult retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).PublishSynchronous(inValue);
            PublishStatus = retVal.PublishStatus;
            return retVal.Message;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.OperationStatus Renlerio.MPC.WinApps.Common.Services.IPublish.Unpublish(Renlerio.MPC.WinApps.Common.Services.UnpublishParameters request) {
            return base.Channel.Unpublish(request);
        }
        
        public int Unpublish(string[] NotificationRecipients, System.Guid PublishSetId, bool PurgeAll, string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, out Renlerio.MPC.WinApps.Common.Services.QueuedItem RequestBeingProcessed) {
            Renlerio.MPC.WinApps.Common.Services.UnpublishParameters inValue = new Renlerio.MPC.WinApps.Common.Services.UnpublishParameters();
            inValue.NotificationRecipients = NotificationRecipients;
            inValue.PublishSetId = PublishSetId;
            inValue.PurgeAll = PurgeAll;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            Renlerio.MPC.WinApps.Common.Services.OperationStatus retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).Unpublish(inValue);
            RequestBeingProcessed = retVal.RequestBeingProcessed;
            return retVal.QueuePosition;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.PublishResult Renlerio.MPC.WinApps.Common.Services.IPublish.UnpublishSynchronous(Renlerio.MPC.WinApps.Common.Services.UnpublishParameters request) {
            return base.Channel.UnpublishSynchronous(request);
        }
        
        public string UnpublishSynchronous(string[] NotificationRecipients, System.Guid PublishSetId, bool PurgeAll, string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, out Renlerio.MPC.WinApps.Common.Services.PublishStatus PublishStatus) {
            Renlerio.MPC.WinApps.Common.Services.UnpublishParameters inValue = new Renlerio.MPC.WinApps.Common.Services.UnpublishParameters();
            inValue.NotificationRecipients = NotificationRecipients;
            inValue.PublishSetId = PublishSetId;
            inValue.PurgeAll = PurgeAll;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            Renlerio.MPC.WinApps.Common.Services.PublishResult retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).UnpublishSynchronous(inValue);
            PublishStatus = retVal.PublishStatus;
            return retVal.Message;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.GetLogsResults Renlerio.MPC.WinApps.Common.Services.IPublish.GetLogs(Renlerio.MPC.WinApps.Common.Services.LogParameters request) {
            return base.Channel.GetLogs(request);
        }
        
        public int GetLogs(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, out int LogFileCount, out System.IO.Stream Logs) {
            Renlerio.MPC.WinApps.Common.Services.LogParameters inValue = new Renlerio.MPC.WinApps.Common.Services.LogParameters();
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            Renlerio.MPC.WinApps.Common.Services.GetLogsResults retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).GetLogs(inValue);
            LogFileCount = retVal.LogFileCount;
            Logs = retVal.Logs;
            return retVal.Length;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.ClearLogsResponse Renlerio.MPC.WinApps.Common.Services.IPublish.ClearLogs(Renlerio.MPC.WinApps.Common.Services.LogParameters request) {
            return base.Channel.ClearLogs(request);
        }
        
        public void ClearLogs(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials) {
            Renlerio.MPC.WinApps.Common.Services.LogParameters inValue = new Renlerio.MPC.WinApps.Common.Services.LogParameters();
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            Renlerio.MPC.WinApps.Common.Services.ClearLogsResponse retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).ClearLogs(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.OperationStatus Renlerio.MPC.WinApps.Common.Services.IPublish.DataMaint(Renlerio.MPC.WinApps.Common.Services.DataMaintParameters request) {
            return base.Channel.DataMaint(request);
        }
        
        public int DataMaint(bool Compile, string[] NotificationRecipients, bool Optimize, System.Guid PublishSetId, string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, out Renlerio.MPC.WinApps.Common.Services.QueuedItem RequestBeingProcessed) {
            Renlerio.MPC.WinApps.Common.Services.DataMaintParameters inValue = new Renlerio.MPC.WinApps.Common.Services.DataMaintParameters();
            inValue.Compile = Compile;
            inValue.NotificationRecipients = NotificationRecipients;
            inValue.Optimize = Optimize;
            inValue.PublishSetId = PublishSetId;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            Renlerio.MPC.WinApps.Common.Services.OperationStatus retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).DataMaint(inValue);
            RequestBeingProcessed = retVal.RequestBeingProcessed;
            return retVal.QueuePosition;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.GetConfigsResults Renlerio.MPC.WinApps.Common.Services.IPublish.GetConfigs(Renlerio.MPC.WinApps.Common.Services.GetConfigsParameters request) {
            return base.Channel.GetConfigs(request);
        }
        
        public Renlerio.MPC.WinApps.Common.Services.ConfigInfo[] GetConfigs(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials) {
            Renlerio.MPC.WinApps.Common.Services.GetConfigsParameters inValue = new Renlerio.MPC.WinApps.Common.Services.GetConfigsParameters();
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            Renlerio.MPC.WinApps.Common.Services.GetConfigsResults retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).GetConfigs(inValue);
            return retVal.Configs;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.SaveConfigResponse Renlerio.MPC.WinApps.Common.Services.IPublish.SaveConfig(Renlerio.MPC.WinApps.Common.Services.SaveConfigParameters request) {
            return base.Channel.SaveConfig(request);
        }
        
        public void SaveConfig(Renlerio.MPC.WinApps.Common.Services.ConfigInfo Config, string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials) {
            Renlerio.MPC.WinApps.Common.Services.SaveConfigParameters inValue = new Renlerio.MPC.WinApps.Common.Services.SaveConfigParameters();
            inValue.Config = Config;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            Renlerio.MPC.WinApps.Common.Services.SaveConfigResponse retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).SaveConfig(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.GetDirectoryEntryResults Renlerio.MPC.WinApps.Common.Services.IPublish.GetDirectoryEntry(Renlerio.MPC.WinApps.Common.Services.GetDirectoryEntryParameters request) {
            return base.Channel.GetDirectoryEntry(request);
        }
        
        public Renlerio.MPC.WinApps.Common.Services.DirectoryEntry GetDirectoryEntry(System.Collections.Generic.Dictionary<string, string> Filters, string RootDirectory, string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials) {
            Renlerio.MPC.WinApps.Common.Services.GetDirectoryEntryParameters inValue = new Renlerio.MPC.WinApps.Common.Services.GetDirectoryEntryParameters();
            inValue.Filters = Filters;
            inValue.RootDirectory = RootDirectory;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            Renlerio.MPC.WinApps.Common.Services.GetDirectoryEntryResults retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).GetDirectoryEntry(inValue);
            return retVal.DirectoryEntry;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.GetFileExistsResults Renlerio.MPC.WinApps.Common.Services.IPublish.FileExists(Renlerio.MPC.WinApps.Common.Services.GetFileExistsParameters request) {
            return base.Channel.FileExists(request);
        }
        
        public System.Nullable<System.DateTime> FileExists(string File, string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, out string FileName, out int FileSize) {
            Renlerio.MPC.WinApps.Common.Services.GetFileExistsParameters inValue = new Renlerio.MPC.WinApps.Common.Services.GetFileExistsParameters();
            inValue.File = File;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            Renlerio.MPC.WinApps.Common.Services.GetFileExistsResults retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).FileExists(inValue);
            FileName = retVal.FileName;
            FileSize = retVal.FileSize;
            return retVal.FileLastModified;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.UploadFileResponse Renlerio.MPC.WinApps.Common.Services.IPublish.UploadFile(Renlerio.MPC.WinApps.Common.Services.UploadFileParameters request) {
            return base.Channel.UploadFile(request);
        }
        
        public void UploadFile(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, Renlerio.MPC.WinApps.Common.Services.NewFileInfo FileInfo) {
            Renlerio.MPC.WinApps.Common.Services.UploadFileParameters inValue = new Renlerio.MPC.WinApps.Common.Services.UploadFileParameters();
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.FileInfo = FileInfo;
            Renlerio.MPC.WinApps.Common.Services.UploadFileResponse retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).UploadFile(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.GetAvailableFilesResults Renlerio.MPC.WinApps.Common.Services.IPublish.GetAvailableFiles(Renlerio.MPC.WinApps.Common.Services.GetAvailableFilesParameters request) {
            return base.Channel.GetAvailableFiles(request);
        }
        
        public Renlerio.MPC.WinApps.Common.Services.AvailableFile[] GetAvailableFiles(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, bool RequestingDelete) {
            Renlerio.MPC.WinApps.Common.Services.GetAvailableFilesParameters inValue = new Renlerio.MPC.WinApps.Common.Services.GetAvailableFilesParameters();
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.RequestingDelete = RequestingDelete;
            Renlerio.MPC.WinApps.Common.Services.GetAvailableFilesResults retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).GetAvailableFiles(inValue);
            return retVal.Files;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.DownloadFilesResults Renlerio.MPC.WinApps.Common.Services.IPublish.DownloadFiles(Renlerio.MPC.WinApps.Common.Services.DownloadFilesParameters request) {
            return base.Channel.DownloadFiles(request);
        }
        
        public Renlerio.MPC.WinApps.Common.Services.NewFileInfo[] DownloadFiles(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, string[] Files) {
            Renlerio.MPC.WinApps.Common.Services.DownloadFilesParameters inValue = new Renlerio.MPC.WinApps.Common.Services.DownloadFilesParameters();
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Files = Files;
            Renlerio.MPC.WinApps.Common.Services.DownloadFilesResults retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).DownloadFiles(inValue);
            return retVal.FileInfos;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.DeleteFilesResponse Renlerio.MPC.WinApps.Common.Services.IPublish.DeleteFiles(Renlerio.MPC.WinApps.Common.Services.DeleteFilesParameters request) {
            return base.Channel.DeleteFiles(request);
        }
        
        public void DeleteFiles(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, string[] Files) {
            Renlerio.MPC.WinApps.Common.Services.DeleteFilesParameters inValue = new Renlerio.MPC.WinApps.Common.Services.DeleteFilesParameters();
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Files = Files;
            Renlerio.MPC.WinApps.Common.Services.DeleteFilesResponse retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).DeleteFiles(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MPC.WinApps.Common.Services.UploadFilesResponse Renlerio.MPC.WinApps.Common.Services.IPublish.UploadFiles(Renlerio.MPC.WinApps.Common.Services.UploadFilesParameters request) {
            return base.Channel.UploadFiles(request);
        }
        
        public void UploadFiles(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, Renlerio.MPC.WinApps.Common.Services.NewFileInfo[] FileInfos) {
            Renlerio.MPC.WinApps.Common.Services.UploadFilesParameters inValue = new Renlerio.MPC.WinApps.Common.Services.UploadFilesParameters();
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.FileInfos = FileInfos;
            Renlerio.MPC.WinApps.Common.Services.UploadFilesResponse retVal = ((Renlerio.MPC.WinApps.Common.Services.IPublish)(this)).UploadFiles(inValue);
        }
    }
}
