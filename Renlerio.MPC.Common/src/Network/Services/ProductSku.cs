namespace Renlerio.MPC.Common.Network.Services
{
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="ProductSku", Namespace="http://schemas.datacontract.org/2004/07/Renlerio.Common")]
    public enum ProductSku : short
    {
        [EnumMemberAttribute()]
        Unregistered = 0,
        
        [EnumMemberAttribute()]
        QuickQuote = 1,
        
        [EnumMemberAttribute()]
        Standard = 2,
        
        [EnumMemberAttribute()]
        Professional = 3,
    }
}
