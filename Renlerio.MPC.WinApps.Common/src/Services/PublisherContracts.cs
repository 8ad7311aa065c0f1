// The message and data contracts of IPublish/PublishClient that this svcutil generation lacked: the
// replies of the file, config and log operations, PublishStatus, and the ConfigInfo, NewFileInfo and
// AvailableFile data contracts they carry (the same wire names as 001's Network/Services contracts).
namespace Renlerio.MPC.WinApps.Common.Services
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ClearLogsResponse
    {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SaveConfigResponse
    {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UploadFileResponse
    {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DeleteFilesResponse
    {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UploadFilesResponse
    {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfigsResults", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class GetConfigsResults
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public Renlerio.MPC.WinApps.Common.Services.ConfigInfo[] Configs;

        public GetConfigsResults()
        {
        }

        public GetConfigsResults(Renlerio.MPC.WinApps.Common.Services.ConfigInfo[] Configs)
        {
            this.Configs = Configs;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDirectoryEntryResults", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class GetDirectoryEntryResults
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public Renlerio.MPC.WinApps.Common.Services.DirectoryEntry DirectoryEntry;

        public GetDirectoryEntryResults()
        {
        }

        public GetDirectoryEntryResults(Renlerio.MPC.WinApps.Common.Services.DirectoryEntry DirectoryEntry)
        {
            this.DirectoryEntry = DirectoryEntry;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAvailableFilesResults", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class GetAvailableFilesResults
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public Renlerio.MPC.WinApps.Common.Services.AvailableFile[] Files;

        public GetAvailableFilesResults()
        {
        }

        public GetAvailableFilesResults(Renlerio.MPC.WinApps.Common.Services.AvailableFile[] Files)
        {
            this.Files = Files;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DownloadFilesResults", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class DownloadFilesResults
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public Renlerio.MPC.WinApps.Common.Services.NewFileInfo[] FileInfos;

        public DownloadFilesResults()
        {
        }

        public DownloadFilesResults(Renlerio.MPC.WinApps.Common.Services.NewFileInfo[] FileInfos)
        {
            this.FileInfos = FileInfos;
        }
    }

    /// <summary>
    /// A configuration file of the site: its name and text.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConfigInfo", Namespace="http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public partial class ConfigInfo : object, System.Runtime.Serialization.IExtensibleDataObject
    {
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Contents { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }

    }

    /// <summary>
    /// A file sent to or from the site: its path in the site's file area, the extensions it may have, and its bytes.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="NewFileInfo", Namespace="http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public partial class NewFileInfo : object, System.Runtime.Serialization.IExtensibleDataObject
    {
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] Contents { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] Extensions { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string File { get; set; }

    }

    /// <summary>
    /// A file of the site's file area: its name and the sub-folder it is in.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AvailableFile", Namespace="http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public partial class AvailableFile : object, System.Runtime.Serialization.IExtensibleDataObject
    {
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SubPath { get; set; }

    }

    /// <summary>
    /// Outcome of a synchronous publish or unpublish.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PublishStatus", Namespace="http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public enum PublishStatus : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cancelled = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 2,
    }
}
