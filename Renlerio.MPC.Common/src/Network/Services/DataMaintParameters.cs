namespace Renlerio.MPC.Common.Network.Services;

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;

[MessageContract(WrapperName = "DataMaintParameters", WrapperNamespace = "http://services.renlerio.com/2011/07/publisher", IsWrapped = true)]
[EditorBrowsable(EditorBrowsableState.Advanced)]
[DebuggerStepThrough]
[GeneratedCode("System.ServiceModel", "4.0.0.0")]
public class DataMaintParameters
{
    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public string BatchSize;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public bool Compile;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public bool CompileOption;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public string ConnectionString;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public bool ConnectionStringEncrypted;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public bool CreateArchive;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public Guid? DesignStudioDatabaseId;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public bool DisplayCoercedData;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public string[] Exclude;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public string Include;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public string JwtBearerToken;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public bool NoCircularRefDetection;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public string[] NotificationRecipients;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public bool Optimize;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public Guid? OrganizationId;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public bool PreCompile;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public bool PublishEmptyColumns;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public Guid? PublishId;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public Guid PublishSetGuid;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public string[] Selective;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public string SeriesList;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public string ServiceAccountPassword;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public string ServiceAccountUserName;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public string ServiceOAuthAccessToken;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public string StatusUrl;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public string TargetSiteTemplateUrl;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public bool UpdateServerDbRef;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public bool UseIntegratedCredentials;

    [MessageHeader(Namespace = "http://services.renlerio.com/2011/07/publisher")]
    public bool Verbosity;

    public DataMaintParameters() { }

    public DataMaintParameters(
        string BatchSize,
        bool Compile,
        bool CompileOption,
        string ConnectionString,
        bool ConnectionStringEncrypted,
        bool CreateArchive,
        Guid? DesignStudioDatabaseId,
        bool DisplayCoercedData,
        string[] Exclude,
        string Include,
        string JwtBearerToken,
        bool NoCircularRefDetection,
        string[] NotificationRecipients,
        bool Optimize,
        Guid? OrganizationId,
        bool PreCompile,
        bool PublishEmptyColumns,
        Guid? PublishId,
        Guid PublishSetGuid,
        string[] Selective,
        string SeriesList,
        string ServiceAccountPassword,
        string ServiceAccountUserName,
        string ServiceOAuthAccessToken,
        string StatusUrl,
        string TargetSiteTemplateUrl,
        bool UpdateServerDbRef,
        bool UseIntegratedCredentials,
        bool Verbosity)
    {
        this.BatchSize = BatchSize;
        this.Compile = Compile;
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
        this.Optimize = Optimize;
        this.OrganizationId = OrganizationId;
        this.PreCompile = PreCompile;
        this.PublishEmptyColumns = PublishEmptyColumns;
        this.PublishId = PublishId;
        this.PublishSetGuid = PublishSetGuid;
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
