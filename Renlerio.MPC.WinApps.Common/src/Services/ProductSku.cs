namespace Renlerio.MPC.WinApps.Common.Services;

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Name="ProductSku", Namespace="http://schemas.datacontract.org/2004/07/Renlerio.Common")]
public enum ProductSku : short
{
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Unregistered = 0,
    [System.Runtime.Serialization.EnumMemberAttribute()]
    QuickQuote = 1,
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Standard = 2,
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Professional = 3,
}
