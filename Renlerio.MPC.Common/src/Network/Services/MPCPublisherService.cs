namespace Renlerio.MPC.Common.Network.Services
{

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="VerifyTargetSiteParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class VerifyTargetSiteParameters
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string BatchSize;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CompileOption;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ConnectionString;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool ConnectionStringEncrypted;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CreateArchive;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> DesignStudioDatabaseId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool DisplayCoercedData;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Exclude;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string Include;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string JwtBearerToken;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool NoCircularRefDetection;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> OrganizationId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PreCompile;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PublishEmptyColumns;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> PublishId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Selective;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://services.renlerio.com/2011/07/publisher", Name = "SeriesList")]
        public string SeriesList;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceOAuthAccessToken;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string StatusUrl;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string TargetSiteTemplateUrl;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UpdateServerDbRef;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool Verbosity;
        
        public VerifyTargetSiteParameters()
        {
        }
        
        public VerifyTargetSiteParameters(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity)
        {
            this.BatchSize = BatchSize;
            this.CompileOption = CompileOption;
            this.ConnectionString = ConnectionString;
            this.ConnectionStringEncrypted = ConnectionStringEncrypted;
            this.CreateArchive = CreateArchive;
            this.DesignStudioDatabaseId = DesignStudioDatabaseId;
            this.DisplayCoercedData = DisplayCoercedData;
            this.Exclude = Exclude;
            this.Include = Include;
            this.JwtBearerToken = JwtBearerToken;
            this.NoCircularRefDetection = NoCircularRefDetection;
            this.OrganizationId = OrganizationId;
            this.PreCompile = PreCompile;
            this.PublishEmptyColumns = PublishEmptyColumns;
            this.PublishId = PublishId;
            this.Selective = Selective;
            this.SeriesList = SeriesList;
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            this.StatusUrl = StatusUrl;
            this.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            this.UpdateServerDbRef = UpdateServerDbRef;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.Verbosity = Verbosity;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="VerifyTargetSiteResults", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class VerifyTargetSiteResults
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string Message;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool Result;
        
        public VerifyTargetSiteResults()
        {
        }
        
        public VerifyTargetSiteResults(string Message, bool Result)
        {
            this.Message = Message;
            this.Result = Result;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPublishedInfoParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class GetPublishedInfoParameters
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string BatchSize;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CompileOption;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ConnectionString;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool ConnectionStringEncrypted;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CreateArchive;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> DesignStudioDatabaseId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool DisplayCoercedData;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Exclude;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string Include;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string JwtBearerToken;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool NoCircularRefDetection;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> OrganizationId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PreCompile;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PublishEmptyColumns;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> PublishId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Selective;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://services.renlerio.com/2011/07/publisher", Name = "SeriesList")]
        public string SeriesList;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceOAuthAccessToken;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string StatusUrl;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string TargetSiteTemplateUrl;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UpdateServerDbRef;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool Verbosity;
        
        public GetPublishedInfoParameters()
        {
        }
        
        public GetPublishedInfoParameters(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity)
        {
            this.BatchSize = BatchSize;
            this.CompileOption = CompileOption;
            this.ConnectionString = ConnectionString;
            this.ConnectionStringEncrypted = ConnectionStringEncrypted;
            this.CreateArchive = CreateArchive;
            this.DesignStudioDatabaseId = DesignStudioDatabaseId;
            this.DisplayCoercedData = DisplayCoercedData;
            this.Exclude = Exclude;
            this.Include = Include;
            this.JwtBearerToken = JwtBearerToken;
            this.NoCircularRefDetection = NoCircularRefDetection;
            this.OrganizationId = OrganizationId;
            this.PreCompile = PreCompile;
            this.PublishEmptyColumns = PublishEmptyColumns;
            this.PublishId = PublishId;
            this.Selective = Selective;
            this.SeriesList = SeriesList;
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            this.StatusUrl = StatusUrl;
            this.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            this.UpdateServerDbRef = UpdateServerDbRef;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.Verbosity = Verbosity;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPublishedInfoResults", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class GetPublishedInfoResults
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string DatabaseName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string DatabaseVersion;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public Renlerio.MPC.Common.Network.Services.LicenseInfo LicenseInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public Renlerio.MPC.Common.Network.Services.PublishedData[] PublishedData;
        
        public GetPublishedInfoResults()
        {
        }
        
        public GetPublishedInfoResults(string DatabaseName, string DatabaseVersion, Renlerio.MPC.Common.Network.Services.LicenseInfo LicenseInfo, Renlerio.MPC.Common.Network.Services.PublishedData[] PublishedData)
        {
            this.DatabaseName = DatabaseName;
            this.DatabaseVersion = DatabaseVersion;
            this.LicenseInfo = LicenseInfo;
            this.PublishedData = PublishedData;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPublishArchiveParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class GetPublishArchiveParameters
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ArchiveName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string BatchSize;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CompileOption;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ConnectionString;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool ConnectionStringEncrypted;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CreateArchive;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> DesignStudioDatabaseId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool DisplayCoercedData;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Exclude;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string Include;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string JwtBearerToken;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool NoCircularRefDetection;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] NotificationRecipients;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> OrganizationId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PreCompile;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PublishEmptyColumns;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> PublishId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public int PublishSetId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Selective;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://services.renlerio.com/2011/07/publisher", Name = "SeriesList")]
        public string SeriesList;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceOAuthAccessToken;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string StatusUrl;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string TargetSiteTemplateUrl;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UpdateServerDbRef;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool Verbosity;
        
        public GetPublishArchiveParameters()
        {
        }
        
        public GetPublishArchiveParameters(string ArchiveName, string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, string[] NotificationRecipients, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, int PublishSetId, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity)
        {
            this.ArchiveName = ArchiveName;
            this.BatchSize = BatchSize;
            this.CompileOption = CompileOption;
            this.ConnectionString = ConnectionString;
            this.ConnectionStringEncrypted = ConnectionStringEncrypted;
            this.CreateArchive = CreateArchive;
            this.DesignStudioDatabaseId = DesignStudioDatabaseId;
            this.DisplayCoercedData = DisplayCoercedData;
            this.Exclude = Exclude;
            this.Include = Include;
            this.JwtBearerToken = JwtBearerToken;
            this.NoCircularRefDetection = NoCircularRefDetection;
            this.NotificationRecipients = NotificationRecipients;
            this.OrganizationId = OrganizationId;
            this.PreCompile = PreCompile;
            this.PublishEmptyColumns = PublishEmptyColumns;
            this.PublishId = PublishId;
            this.PublishSetId = PublishSetId;
            this.Selective = Selective;
            this.SeriesList = SeriesList;
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            this.StatusUrl = StatusUrl;
            this.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            this.UpdateServerDbRef = UpdateServerDbRef;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.Verbosity = Verbosity;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPublishArchiveResults", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class GetPublishArchiveResults
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ArchiveFilename;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public System.IO.Stream PublishArchive;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public int Length;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string Status;
        
        public GetPublishArchiveResults()
        {
        }
        
        public GetPublishArchiveResults(string ArchiveFilename, int Length, string Status, System.IO.Stream PublishArchive)
        {
            this.ArchiveFilename = ArchiveFilename;
            this.Length = Length;
            this.Status = Status;
            this.PublishArchive = PublishArchive;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PublishParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class PublishParameters
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string BatchSize;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CompileOption;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ConnectionString;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool ConnectionStringEncrypted;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CreateArchive;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> DesignStudioDatabaseId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool DisplayCoercedData;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Exclude;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string Include;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string JwtBearerToken;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool NoCircularRefDetection;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] NotificationRecipients;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> OrganizationId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PreCompile;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PublishEmptyColumns;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> PublishId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PurgeAll;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Selective;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://services.renlerio.com/2011/07/publisher", Name = "SeriesList")]
        public string SeriesList;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceOAuthAccessToken;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string StatusUrl;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool SuppressCircularRefDetection;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string TargetSiteTemplateUrl;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UpdateServerDbRef;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool Verbosity;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public System.IO.Stream PublishArchive;
        
        public PublishParameters()
        {
        }
        
        public PublishParameters(string BatchSize, bool CompileOption, string ConnectionString, bool ConnectionStringEncrypted, bool CreateArchive, System.Nullable<System.Guid> DesignStudioDatabaseId, bool DisplayCoercedData, string[] Exclude, string Include, string JwtBearerToken, bool NoCircularRefDetection, string[] NotificationRecipients, System.Nullable<System.Guid> OrganizationId, bool PreCompile, bool PublishEmptyColumns, System.Nullable<System.Guid> PublishId, bool PurgeAll, string[] Selective, string SeriesList, string ServiceAccountPassword, string ServiceAccountUserName, string ServiceOAuthAccessToken, string StatusUrl, bool SuppressCircularRefDetection, string TargetSiteTemplateUrl, bool UpdateServerDbRef, bool UseIntegratedCredentials, bool Verbosity, System.IO.Stream PublishArchive)
        {
            this.BatchSize = BatchSize;
            this.CompileOption = CompileOption;
            this.ConnectionString = ConnectionString;
            this.ConnectionStringEncrypted = ConnectionStringEncrypted;
            this.CreateArchive = CreateArchive;
            this.DesignStudioDatabaseId = DesignStudioDatabaseId;
            this.DisplayCoercedData = DisplayCoercedData;
            this.Exclude = Exclude;
            this.Include = Include;
            this.JwtBearerToken = JwtBearerToken;
            this.NoCircularRefDetection = NoCircularRefDetection;
            this.NotificationRecipients = NotificationRecipients;
            this.OrganizationId = OrganizationId;
            this.PreCompile = PreCompile;
            this.PublishEmptyColumns = PublishEmptyColumns;
            this.PublishId = PublishId;
            this.PurgeAll = PurgeAll;
            this.Selective = Selective;
            this.SeriesList = SeriesList;
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            this.StatusUrl = StatusUrl;
            this.SuppressCircularRefDetection = SuppressCircularRefDetection;
            this.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            this.UpdateServerDbRef = UpdateServerDbRef;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.Verbosity = Verbosity;
            this.PublishArchive = PublishArchive;
        }
    }
}
