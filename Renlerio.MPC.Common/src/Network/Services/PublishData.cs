namespace Renlerio.MPC.Common.Network.Services
{
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    /// <summary>
    /// Describes publish/unpublish queue status.
    /// </summary>
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="PublishQueueStatus", Namespace="http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public enum PublishQueueStatus : int {
        
        [EnumMemberAttribute()]
        Inactive = 0,
        
        [EnumMemberAttribute()]
        Pending = 1,

        [EnumMemberAttribute()]
        Processing = 2,
    }

    /// <summary>
    /// Describes status of publish operation.
    /// </summary>
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="PublishStatus", Namespace="http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public enum PublishStatus : int {
        
        [EnumMemberAttribute()]
        Error = 0,
        
        [EnumMemberAttribute()]
        Cancelled = 1,
        
        [EnumMemberAttribute()]
        Success = 2,
    }
}
