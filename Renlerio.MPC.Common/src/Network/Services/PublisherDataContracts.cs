// The data contracts of the Publisher service (namespace Renlerio.Services.Publisher.Contracts on the
// wire) that the message contracts of IPublish/IPublishRest carry. QueuedItem, LicenseInfo,
// PublishedData, DirectoryEntry and GetIntegrationInfoResults have the members of the older svcutil
// generation in 004's Services folder; ConfigInfo, NewFileInfo, AvailableFile and
// SaveSettingsConfigResults the members their callers use.
namespace Renlerio.MPC.Common.Network.Services
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Name = "QueuedItem", Namespace = "http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public class QueuedItem : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary> When the service started processing the request (service time). </summary>
        [DataMember] public DateTime BeginProcessingDateTime { get; set; }

        /// <summary> When the request was queued (service time). </summary>
        [DataMember] public DateTime QueuedDateTime { get; set; }
    }

    [DataContract(Name = "LicenseInfo", Namespace = "http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public class LicenseInfo : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember] public string LicenseKey { get; set; }
        [DataMember] public ProductSku LicensedSku { get; set; }
        [DataMember] public string LicensedTo { get; set; }
        [DataMember] public int UserCount { get; set; }
    }

    [DataContract(Name = "PublishedData", Namespace = "http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public class PublishedData : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember] public DateTime DatePublished { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public bool PublishRequired { get; set; }
        [DataMember] public Guid PublishSetId { get; set; }
        [DataMember] public string PublishedBy { get; set; }
        [DataMember] public string PublishedFrom { get; set; }
        [DataMember] public string SourceDbName { get; set; }
    }

    /// <summary> A file or a folder (Type) of the site's directory tree, folders with their entries. </summary>
    [DataContract(Name = "DirectoryEntry", Namespace = "http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public partial class DirectoryEntry : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember] public DirectoryEntry[] DirectoryEntries { get; set; }
        [DataMember] public string FilePath { get; set; }
        [DataMember] public long FileSize { get; set; }
        [DataMember] public DateTime LastModified { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Type { get; set; }
    }

    /// <summary> The host-system integration that the service's site is set up for. </summary>
    [DataContract(Name = "GetIntegrationInfoResults", Namespace = "http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public class GetIntegrationInfoResults : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember] public string ConfiguratorUrl { get; set; }
        [DataMember] public Guid CrmOrgId { get; set; }
        [DataMember] public string CrmOrgName { get; set; }
        [DataMember] public string CrmUrl { get; set; }
        [DataMember] public string CrmVersion { get; set; }
        [DataMember] public string IntegrationType { get; set; }
        [DataMember] public int MSAxNetTcpPort { get; set; }
        [DataMember] public string MSAxUrl { get; set; }
        [DataMember] public string MSAxVersion { get; set; }
        [DataMember] public string NavCompany { get; set; }
        [DataMember] public string NavUrl { get; set; }
        [DataMember] public string NavVersion { get; set; }
        [DataMember] public string NetSuiteAccount { get; set; }
        [DataMember] public bool NetSuiteIsBeta { get; set; }
        [DataMember] public bool NetSuiteIsSandbox { get; set; }
        [DataMember] public string NetSuiteVersion { get; set; }
        [DataMember] public string OAuthClientId { get; set; }
        [DataMember] public string OAuthUri { get; set; }
        [DataMember] public string SalesforceAppId { get; set; }
        [DataMember] public string SalesforceAppSecret { get; set; }
        [DataMember] public bool SalesforceIsSandbox { get; set; }
        [DataMember] public string SalesforceVersion { get; set; }
    }

    /// <summary> A configuration file of the site (settings.config, string tables, picker configs): its name and text. </summary>
    [DataContract(Name = "ConfigInfo", Namespace = "http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public class ConfigInfo : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember] public string Contents { get; set; }
        [DataMember] public string Name { get; set; }
    }

    /// <summary>
    /// A file sent to or from the site: its path relative to the site's file area, the extensions
    /// the upload may have (the service refuses others) and its bytes.
    /// </summary>
    [DataContract(Name = "NewFileInfo", Namespace = "http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public class NewFileInfo : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember] public byte[] Contents { get; set; }
        [DataMember] public string[] Extensions { get; set; }
        [DataMember] public string File { get; set; }
    }

    /// <summary> A file of the site's file area: its name and the sub-folder it is in. </summary>
    [DataContract(Name = "AvailableFile", Namespace = "http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public class AvailableFile : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember] public string Name { get; set; }
        [DataMember] public string SubPath { get; set; }
    }

    [DataContract(Name = "SaveSettingsConfigResults", Namespace = "http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public class SaveSettingsConfigResults : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary> False when the settings file was refused (it failed validation); Message says why. </summary>
        [DataMember] public bool Success { get; set; }
        [DataMember] public string Message { get; set; }
    }
}
