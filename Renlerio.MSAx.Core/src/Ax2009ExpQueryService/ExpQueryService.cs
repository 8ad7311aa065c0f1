namespace Renlerio.MSAx.Core.Ax2009ExpQueryService {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org", ConfigurationName="Ax2009ExpQueryService.ExpQueryService")]
    public interface ExpQueryService {
        
        // CODEGEN: Generating message contract since the operation activateBomVersion is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExpQueryService/activateBomVersion", ReplyAction="http://tempuri.org/ExpQueryService/activateBomVersionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AifFault), Action="http://tempuri.org/ExpQueryService/activateBomVersionAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        activateBomVersionResponse activateBomVersion(ExpQueryServiceActivateBomVersionRequest request);
        
        // CODEGEN: Generating message contract since the operation activateBomVersion is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExpQueryService/activateBomVersion", ReplyAction="http://tempuri.org/ExpQueryService/activateBomVersionResponse")]
        System.Threading.Tasks.Task<activateBomVersionResponse> activateBomVersionAsync(ExpQueryServiceActivateBomVersionRequest request);
        
        // CODEGEN: Generating message contract since the operation getActiveBomVersionForItem is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExpQueryService/getActiveBomVersionForItem", ReplyAction="http://tempuri.org/ExpQueryService/getActiveBomVersionForItemResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AifFault), Action="http://tempuri.org/ExpQueryService/getActiveBomVersionForItemAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        ExpQueryServiceGetActiveBomVersionForItemResponse getActiveBomVersionForItem(ExpQueryServiceGetActiveBomVersionForItemRequest request);
        
        // CODEGEN: Generating message contract since the operation getActiveBomVersionForItem is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExpQueryService/getActiveBomVersionForItem", ReplyAction="http://tempuri.org/ExpQueryService/getActiveBomVersionForItemResponse")]
        System.Threading.Tasks.Task<ExpQueryServiceGetActiveBomVersionForItemResponse> getActiveBomVersionForItemAsync(ExpQueryServiceGetActiveBomVersionForItemRequest request);
        
        // CODEGEN: Generating message contract since the operation CreateConfigIfNotExist is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExpQueryService/CreateConfigIfNotExist", ReplyAction="http://tempuri.org/ExpQueryService/CreateConfigIfNotExistResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AifFault), Action="http://tempuri.org/ExpQueryService/CreateConfigIfNotExistAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        ExpQueryServiceCreateConfigIfNotExistResponse CreateConfigIfNotExist(ExpQueryServiceCreateConfigIfNotExistRequest request);
        
        // CODEGEN: Generating message contract since the operation CreateConfigIfNotExist is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExpQueryService/CreateConfigIfNotExist", ReplyAction="http://tempuri.org/ExpQueryService/CreateConfigIfNotExistResponse")]
        System.Threading.Tasks.Task<ExpQueryServiceCreateConfigIfNotExistResponse> CreateConfigIfNotExistAsync(ExpQueryServiceCreateConfigIfNotExistRequest request);
        
        // CODEGEN: Generating message contract since the operation getCompanies is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExpQueryService/getCompanies", ReplyAction="http://tempuri.org/ExpQueryService/getCompaniesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AifFault), Action="http://tempuri.org/ExpQueryService/getCompaniesAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        ExpQueryServiceGetCompaniesResponse getCompanies(getCompaniesRequest request);
        
        // CODEGEN: Generating message contract since the operation getCompanies is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExpQueryService/getCompanies", ReplyAction="http://tempuri.org/ExpQueryService/getCompaniesResponse")]
        System.Threading.Tasks.Task<ExpQueryServiceGetCompaniesResponse> getCompaniesAsync(getCompaniesRequest request);
    }
}
