namespace Renlerio.MPC.Common.Network.Services {
    using System.Diagnostics;
    using System.ServiceModel;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PublishClient : System.ServiceModel.ClientBase<Renlerio.MPC.Common.Network.Services.IPublish>, Renlerio.MPC.Common.Network.Services.IPublish {
        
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
        public Renlerio.MPC.Common.Network.Services.VerifyTargetSiteResults VerifyTargetSite(Renlerio.MPC.Common.Network.Services.VerifyTargetSiteParameters request) {
            return base.Channel.VerifyTargetSite(request);
        }
        
        public string VerifyTargetSite(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, out bool Result) {
            Renlerio.MPC.Common.Network.Services.VerifyTargetSiteParameters inValue = new Renlerio.MPC.Common.Network.Services.VerifyTargetSiteParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            Renlerio.MPC.Common.Network.Services.VerifyTargetSiteResults retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).VerifyTargetSite(inValue);
            Result = retVal.Result;
            return retVal.Message;
        }
        
        public Renlerio.MPC.Common.Network.Services.GetIntegrationInfoResults GetIntegrationInfo() {
            return base.Channel.GetIntegrationInfo();
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.GetPublishedInfoResults GetPublishedInfo(Renlerio.MPC.Common.Network.Services.GetPublishedInfoParameters request) {
            return base.Channel.GetPublishedInfo(request);
        }
        
        public string GetPublishedInfo(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, out string DatabaseVersion, out Renlerio.MPC.Common.Network.Services.LicenseInfo LicenseInfo, out Renlerio.MPC.Common.Network.Services.PublishedData[] PublishedData) {
            Renlerio.MPC.Common.Network.Services.GetPublishedInfoParameters inValue = new Renlerio.MPC.Common.Network.Services.GetPublishedInfoParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            Renlerio.MPC.Common.Network.Services.GetPublishedInfoResults retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).GetPublishedInfo(inValue);
            DatabaseVersion = retVal.DatabaseVersion;
            LicenseInfo = retVal.LicenseInfo;
            PublishedData = retVal.PublishedData;
            return retVal.DatabaseName;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.GetPublishArchiveResults GetPublishArchive(Renlerio.MPC.Common.Network.Services.GetPublishArchiveParameters request) {
            return base.Channel.GetPublishArchive(request);
        }
        
        public string GetPublishArchive(string ArchiveName, string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, string[] NotificationRecipients, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, int PublishSetId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, out int Length, out string Status, out System.IO.Stream PublishArchive) {
            Renlerio.MPC.Common.Network.Services.GetPublishArchiveParameters inValue = new Renlerio.MPC.Common.Network.Services.GetPublishArchiveParameters();
            inValue.ArchiveName = ArchiveName;
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.NotificationRecipients = NotificationRecipients;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.PublishSetId = PublishSetId;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            Renlerio.MPC.Common.Network.Services.GetPublishArchiveResults retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).GetPublishArchive(inValue);
            Length = retVal.Length;
            Status = retVal.Status;
            PublishArchive = retVal.PublishArchive;
            return retVal.ArchiveFilename;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.OperationStatus Publish(Renlerio.MPC.Common.Network.Services.PublishParameters request) {
            return base.Channel.Publish(request);
        }

        public int Publish(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, string[] NotificationRecipients, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, bool PurgeAll, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, bool SuppressCircularRefDetection, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, System.IO.Stream PublishArchive, out Renlerio.MPC.Common.Network.Services.QueuedItem RequestBeingProcessed) {
            Renlerio.MPC.Common.Network.Services.PublishParameters inValue = new Renlerio.MPC.Common.Network.Services.PublishParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.NotificationRecipients = NotificationRecipients;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.PurgeAll = PurgeAll;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.SuppressCircularRefDetection = SuppressCircularRefDetection;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            inValue.PublishArchive = PublishArchive;
            Renlerio.MPC.Common.Network.Services.OperationStatus retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).Publish(inValue);
            RequestBeingProcessed = retVal.RequestBeingProcessed;
            return retVal.QueuePosition;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.PublishResult PublishSynchronous(Renlerio.MPC.Common.Network.Services.PublishParameters request) {
            return base.Channel.PublishSynchronous(request);
        }
        
        public string PublishSynchronous(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, string[] NotificationRecipients, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, bool PurgeAll, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, bool SuppressCircularRefDetection, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, System.IO.Stream PublishArchive, out Renlerio.MPC.Common.Network.Services.PublishStatus PublishStatus) {
            Renlerio.MPC.Common.Network.Services.PublishParameters inValue = new Renlerio.MPC.Common.Network.Services.PublishParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.NotificationRecipients = NotificationRecipients;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.PurgeAll = PurgeAll;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.SuppressCircularRefDetection = SuppressCircularRefDetection;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            inValue.PublishArchive = PublishArchive;
            Renlerio.MPC.Common.Network.Services.PublishResult retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).PublishSynchronous(inValue);
            PublishStatus = retVal.PublishStatus;
            return retVal.Message;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.OperationStatus Unpublish(Renlerio.MPC.Common.Network.Services.UnpublishParameters request) {
            return base.Channel.Unpublish(request);
        }
        
        public int Unpublish(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, string[] NotificationRecipients, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, System.Guid PublishSetGuid, bool PurgeAll, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, out Renlerio.MPC.Common.Network.Services.QueuedItem RequestBeingProcessed) {
            Renlerio.MPC.Common.Network.Services.UnpublishParameters inValue = new Renlerio.MPC.Common.Network.Services.UnpublishParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.NotificationRecipients = NotificationRecipients;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.PublishSetGuid = PublishSetGuid;
            inValue.PurgeAll = PurgeAll;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            Renlerio.MPC.Common.Network.Services.OperationStatus retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).Unpublish(inValue);
            RequestBeingProcessed = retVal.RequestBeingProcessed;
            return retVal.QueuePosition;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.PublishResult UnpublishSynchronous(Renlerio.MPC.Common.Network.Services.UnpublishParameters request) {
            return base.Channel.UnpublishSynchronous(request);
        }
        
        public string UnpublishSynchronous(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, string[] NotificationRecipients, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, System.Guid PublishSetGuid, bool PurgeAll, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, out Renlerio.MPC.Common.Network.Services.PublishStatus PublishStatus) {
            Renlerio.MPC.Common.Network.Services.UnpublishParameters inValue = new Renlerio.MPC.Common.Network.Services.UnpublishParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.NotificationRecipients = NotificationRecipients;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.PublishSetGuid = PublishSetGuid;
            inValue.PurgeAll = PurgeAll;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            Renlerio.MPC.Common.Network.Services.PublishResult retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).UnpublishSynchronous(inValue);
            PublishStatus = retVal.PublishStatus;
            return retVal.Message;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.GetLogsResults GetLogs(Renlerio.MPC.Common.Network.Services.LogParameters request) {
            return base.Channel.GetLogs(request);
        }
        
        public int GetLogs(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, out int LogFileCount, out System.IO.Stream Logs) {
            Renlerio.MPC.Common.Network.Services.LogParameters inValue = new Renlerio.MPC.Common.Network.Services.LogParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            Renlerio.MPC.Common.Network.Services.GetLogsResults retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).GetLogs(inValue);
            LogFileCount = retVal.LogFileCount;
            Logs = retVal.Logs;
            return retVal.Length;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.ClearLogsResponse ClearLogs(Renlerio.MPC.Common.Network.Services.LogParameters request) {
            return base.Channel.ClearLogs(request);
        }
        
        public void ClearLogs(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity) {
            Renlerio.MPC.Common.Network.Services.LogParameters inValue = new Renlerio.MPC.Common.Network.Services.LogParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            Renlerio.MPC.Common.Network.Services.ClearLogsResponse retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).ClearLogs(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.OperationStatus DataMaint(Renlerio.MPC.Common.Network.Services.DataMaintParameters request) {
            return base.Channel.DataMaint(request);
        }
        
        public int DataMaint(string BatchSize, bool Compile, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, string[] NotificationRecipients, bool Optimize, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, System.Guid PublishSetGuid, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, out Renlerio.MPC.Common.Network.Services.QueuedItem RequestBeingProcessed) {
            Renlerio.MPC.Common.Network.Services.DataMaintParameters inValue = new Renlerio.MPC.Common.Network.Services.DataMaintParameters();
            inValue.BatchSize = BatchSize;
            inValue.Compile = Compile;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.NotificationRecipients = NotificationRecipients;
            inValue.Optimize = Optimize;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.PublishSetGuid = PublishSetGuid;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            Renlerio.MPC.Common.Network.Services.OperationStatus retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).DataMaint(inValue);
            RequestBeingProcessed = retVal.RequestBeingProcessed;
            return retVal.QueuePosition;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.GetConfigsResults GetConfigs(Renlerio.MPC.Common.Network.Services.GetConfigsParameters request) {
            return base.Channel.GetConfigs(request);
        }
        
        public Renlerio.MPC.Common.Network.Services.ConfigInfo[] GetConfigs(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity) {
            Renlerio.MPC.Common.Network.Services.GetConfigsParameters inValue = new Renlerio.MPC.Common.Network.Services.GetConfigsParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            Renlerio.MPC.Common.Network.Services.GetConfigsResults retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).GetConfigs(inValue);
            return retVal.Configs;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.SaveConfigResponse SaveConfig(Renlerio.MPC.Common.Network.Services.SaveConfigParameters request) {
            return base.Channel.SaveConfig(request);
        }
        
        public void SaveConfig(string BatchSize, bool CompileOption, Renlerio.MPC.Common.Network.Services.ConfigInfo Config, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity) {
            Renlerio.MPC.Common.Network.Services.SaveConfigParameters inValue = new Renlerio.MPC.Common.Network.Services.SaveConfigParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.Config = Config;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            Renlerio.MPC.Common.Network.Services.SaveConfigResponse retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).SaveConfig(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.GetDirectoryEntryResults GetDirectoryEntry(Renlerio.MPC.Common.Network.Services.GetDirectoryEntryParameters request) {
            return base.Channel.GetDirectoryEntry(request);
        }
        
        public Renlerio.MPC.Common.Network.Services.DirectoryEntry GetDirectoryEntry(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, System.Collections.Generic.Dictionary<string, string> Filters, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string RootDirectory, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity) {
            Renlerio.MPC.Common.Network.Services.GetDirectoryEntryParameters inValue = new Renlerio.MPC.Common.Network.Services.GetDirectoryEntryParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Filters = Filters;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.RootDirectory = RootDirectory;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            Renlerio.MPC.Common.Network.Services.GetDirectoryEntryResults retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).GetDirectoryEntry(inValue);
            return retVal.DirectoryEntry;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.GetFileExistsResults FileExists(Renlerio.MPC.Common.Network.Services.GetFileExistsParameters request) {
            return base.Channel.FileExists(request);
        }
        
        public System.Nullable<System.DateTime> FileExists(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string File, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, out string FileName, out int FileSize) {
            Renlerio.MPC.Common.Network.Services.GetFileExistsParameters inValue = new Renlerio.MPC.Common.Network.Services.GetFileExistsParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.File = File;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            Renlerio.MPC.Common.Network.Services.GetFileExistsResults retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).FileExists(inValue);
            FileName = retVal.FileName;
            FileSize = retVal.FileSize;
            return retVal.FileLastModified;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.UploadFileResponse UploadFile(Renlerio.MPC.Common.Network.Services.UploadFileParameters request) {
            return base.Channel.UploadFile(request);
        }
        
        public void UploadFile(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, Renlerio.MPC.Common.Network.Services.NewFileInfo FileInfo) {
            Renlerio.MPC.Common.Network.Services.UploadFileParameters inValue = new Renlerio.MPC.Common.Network.Services.UploadFileParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            inValue.FileInfo = FileInfo;
            Renlerio.MPC.Common.Network.Services.UploadFileResponse retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).UploadFile(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.GetAvailableFilesResults GetAvailableFiles(Renlerio.MPC.Common.Network.Services.GetAvailableFilesParameters request) {
            return base.Channel.GetAvailableFiles(request);
        }
        
        public Renlerio.MPC.Common.Network.Services.AvailableFile[] GetAvailableFiles(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, bool RequestingDelete) {
            Renlerio.MPC.Common.Network.Services.GetAvailableFilesParameters inValue = new Renlerio.MPC.Common.Network.Services.GetAvailableFilesParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            inValue.RequestingDelete = RequestingDelete;
            Renlerio.MPC.Common.Network.Services.GetAvailableFilesResults retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).GetAvailableFiles(inValue);
            return retVal.Files;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.DownloadFilesResults DownloadFiles(Renlerio.MPC.Common.Network.Services.DownloadFilesParameters request) {
            return base.Channel.DownloadFiles(request);
        }
        
        public Renlerio.MPC.Common.Network.Services.NewFileInfo[] DownloadFiles(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, string[] Files) {
            Renlerio.MPC.Common.Network.Services.DownloadFilesParameters inValue = new Renlerio.MPC.Common.Network.Services.DownloadFilesParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            inValue.Files = Files;
            Renlerio.MPC.Common.Network.Services.DownloadFilesResults retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).DownloadFiles(inValue);
            return retVal.FileInfos;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.DeleteFilesResponse DeleteFiles(Renlerio.MPC.Common.Network.Services.DeleteFilesParameters request) {
            return base.Channel.DeleteFiles(request);
        }
        
        public void DeleteFiles(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, string[] Files) {
            Renlerio.MPC.Common.Network.Services.DeleteFilesParameters inValue = new Renlerio.MPC.Common.Network.Services.DeleteFilesParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            inValue.Files = Files;
            Renlerio.MPC.Common.Network.Services.DeleteFilesResponse retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).DeleteFiles(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.UploadFilesResponse UploadFiles(Renlerio.MPC.Common.Network.Services.UploadFilesParameters request) {
            return base.Channel.UploadFiles(request);
        }
        
        public void UploadFiles(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, Renlerio.MPC.Common.Network.Services.NewFileInfo[] FileInfos) {
            Renlerio.MPC.Common.Network.Services.UploadFilesParameters inValue = new Renlerio.MPC.Common.Network.Services.UploadFilesParameters();
            inValue.BatchSize = BatchSize;
            inValue.CompileOption = CompileOption;
            inValue.ConnectionString = ConnectionString;
            inValue.ConnectionStringEncrypted = ConnectionStringEncrypted;
            inValue.CreateArchive = CreateArchive;
            inValue.DesignStudioDatabaseId = DesignStudioDatabaseId;
            inValue.DisplayCoercedData = DisplayCoercedData;
            inValue.Exclude = Exclude;
            inValue.Include = Include;
            inValue.JwtBearerToken = JwtBearerToken;
            inValue.NoCircularRefDetection = NoCircularRefDetection;
            inValue.OrganizationId = OrganizationId;
            inValue.PreCompile = PreCompile;
            inValue.PublishEmptyColumns = PublishEmptyColumns;
            inValue.PublishId = PublishId;
            inValue.Selective = Selective;
            inValue.SeriesList = SeriesList;
            inValue.ServiceAccountPassword = ServiceAccountPassword;
            inValue.ServiceAccountUserName = ServiceAccountUserName;
            inValue.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            inValue.StatusUrl = StatusUrl;
            inValue.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            inValue.UpdateServerDbRef = UpdateServerDbRef;
            inValue.UseIntegratedCredentials = UseIntegratedCredentials;
            inValue.Verbosity = Verbosity;
            inValue.FileInfos = FileInfos;
            Renlerio.MPC.Common.Network.Services.UploadFilesResponse retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).UploadFiles(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renlerio.MPC.Common.Network.Services.GetPublishSvcStatusResults GetPublishSvcStatus(Renlerio.MPC.Common.Network.Services.GetPublishSvcStatusParameters request) {
            return base.Channel.GetPublishSvcStatus(request);
        }
        
        public string[] GetPublishSvcStatus(out System.DateTime CurrentPublishSetStartDate, out int QueuedOperations, out Renlerio.MPC.Common.Network.Services.PublishQueueStatus Status) {
            Renlerio.MPC.Common.Network.Services.GetPublishSvcStatusParameters inValue = new Renlerio.MPC.Common.Network.Services.GetPublishSvcStatusParameters();
            Renlerio.MPC.Common.Network.Services.GetPublishSvcStatusResults retVal = ((Renlerio.MPC.Common.Network.Services.IPublish)(this)).GetPublishSvcStatus(inValue);
            CurrentPublishSetStartDate = retVal.CurrentPublishSetStartDate;
            QueuedOperations = retVal.QueuedOperations;
            Status = retVal.Status;
            return retVal.CurrentPublishSetName;
        }
    }
}
