// Service contracts and message contracts of the Ax2012RenlerioServices service reference, as svcutil writes
// them from the services' WSDL: one request and one response message an operation.
namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", ConfigurationName="Ax2012RenlerioServices.EcoResProductService")]
    public interface EcoResProductService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/findKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/findKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductServiceFindKeysResponse findKeys(EcoResProductServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/findKeysResponse")]
        System.Threading.Tasks.Task<EcoResProductServiceFindKeysResponse> findKeysAsync(EcoResProductServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/updateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/updateAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductServiceUpdateResponse update(EcoResProductServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/updateResponse")]
        System.Threading.Tasks.Task<EcoResProductServiceUpdateResponse> updateAsync(EcoResProductServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/getChangedKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/getChangedKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductServiceGetChangedKeysResponse getChangedKeys(EcoResProductServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/getChangedKeysResponse")]
        System.Threading.Tasks.Task<EcoResProductServiceGetChangedKeysResponse> getChangedKeysAsync(EcoResProductServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/getKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/getKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductServiceGetKeysResponse getKeys(EcoResProductServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/getKeysResponse")]
        System.Threading.Tasks.Task<EcoResProductServiceGetKeysResponse> getKeysAsync(EcoResProductServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/readResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/readAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductServiceReadResponse read(EcoResProductServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/readResponse")]
        System.Threading.Tasks.Task<EcoResProductServiceReadResponse> readAsync(EcoResProductServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/createResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/createAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductServiceCreateResponse create(EcoResProductServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/createResponse")]
        System.Threading.Tasks.Task<EcoResProductServiceCreateResponse> createAsync(EcoResProductServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/findResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/findAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductServiceFindResponse find(EcoResProductServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductService/findResponse")]
        System.Threading.Tasks.Task<EcoResProductServiceFindResponse> findAsync(EcoResProductServiceFindRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", ConfigurationName="Ax2012RenlerioServices.SalesOrderService")]
    public interface SalesOrderService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/updateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/updateAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesOrderServiceUpdateResponse update(SalesOrderServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/updateResponse")]
        System.Threading.Tasks.Task<SalesOrderServiceUpdateResponse> updateAsync(SalesOrderServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/findResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/findAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesOrderServiceFindResponse find(SalesOrderServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/findResponse")]
        System.Threading.Tasks.Task<SalesOrderServiceFindResponse> findAsync(SalesOrderServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/getChangedKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/getChangedKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesOrderServiceGetChangedKeysResponse getChangedKeys(SalesOrderServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/getChangedKeysResponse")]
        System.Threading.Tasks.Task<SalesOrderServiceGetChangedKeysResponse> getChangedKeysAsync(SalesOrderServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/delete", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/deleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/deleteAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesOrderServiceDeleteResponse delete(SalesOrderServiceDeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/delete", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/deleteResponse")]
        System.Threading.Tasks.Task<SalesOrderServiceDeleteResponse> deleteAsync(SalesOrderServiceDeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/findKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/findKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesOrderServiceFindKeysResponse findKeys(SalesOrderServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/findKeysResponse")]
        System.Threading.Tasks.Task<SalesOrderServiceFindKeysResponse> findKeysAsync(SalesOrderServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/getKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/getKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesOrderServiceGetKeysResponse getKeys(SalesOrderServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/getKeysResponse")]
        System.Threading.Tasks.Task<SalesOrderServiceGetKeysResponse> getKeysAsync(SalesOrderServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/createResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/createAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesOrderServiceCreateResponse create(SalesOrderServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/createResponse")]
        System.Threading.Tasks.Task<SalesOrderServiceCreateResponse> createAsync(SalesOrderServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/readResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/readAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesOrderServiceReadResponse read(SalesOrderServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesOrderService/readResponse")]
        System.Threading.Tasks.Task<SalesOrderServiceReadResponse> readAsync(SalesOrderServiceReadRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", ConfigurationName="Ax2012RenlerioServices.EcoResProductMasterDimValueService")]
    public interface EcoResProductMasterDimValueService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/getChangedKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/getChangedKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductMasterDimValueServiceGetChangedKeysResponse getChangedKeys(EcoResProductMasterDimValueServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/getChangedKeysResponse")]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceGetChangedKeysResponse> getChangedKeysAsync(EcoResProductMasterDimValueServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/findResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/findAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductMasterDimValueServiceFindResponse find(EcoResProductMasterDimValueServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/findResponse")]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceFindResponse> findAsync(EcoResProductMasterDimValueServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/updateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/updateAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductMasterDimValueServiceUpdateResponse update(EcoResProductMasterDimValueServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/updateResponse")]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceUpdateResponse> updateAsync(EcoResProductMasterDimValueServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/getKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/getKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductMasterDimValueServiceGetKeysResponse getKeys(EcoResProductMasterDimValueServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/getKeysResponse")]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceGetKeysResponse> getKeysAsync(EcoResProductMasterDimValueServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/readResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/readAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductMasterDimValueServiceReadResponse read(EcoResProductMasterDimValueServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/readResponse")]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceReadResponse> readAsync(EcoResProductMasterDimValueServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/findKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/findKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductMasterDimValueServiceFindKeysResponse findKeys(EcoResProductMasterDimValueServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/findKeysResponse")]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceFindKeysResponse> findKeysAsync(EcoResProductMasterDimValueServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/createResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/createAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EcoResProductMasterDimValueServiceCreateResponse create(EcoResProductMasterDimValueServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/EcoResProductMasterDimValueService/createResponse")]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceCreateResponse> createAsync(EcoResProductMasterDimValueServiceCreateRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", ConfigurationName="Ax2012RenlerioServices.Exp_BomBillsofMaterialsService")]
    public interface Exp_BomBillsofMaterialsService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/createResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/createAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_BomBillsofMaterialsServiceCreateResponse create(Exp_BomBillsofMaterialsServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/createResponse")]
        System.Threading.Tasks.Task<Exp_BomBillsofMaterialsServiceCreateResponse> createAsync(Exp_BomBillsofMaterialsServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/getChangedKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/getChangedKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_BomBillsofMaterialsServiceGetChangedKeysResponse getChangedKeys(Exp_BomBillsofMaterialsServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/getChangedKeysResponse")]
        System.Threading.Tasks.Task<Exp_BomBillsofMaterialsServiceGetChangedKeysResponse> getChangedKeysAsync(Exp_BomBillsofMaterialsServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/findResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/findAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_BomBillsofMaterialsServiceFindResponse find(Exp_BomBillsofMaterialsServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/findResponse")]
        System.Threading.Tasks.Task<Exp_BomBillsofMaterialsServiceFindResponse> findAsync(Exp_BomBillsofMaterialsServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/getKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/getKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_BomBillsofMaterialsServiceGetKeysResponse getKeys(Exp_BomBillsofMaterialsServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/getKeysResponse")]
        System.Threading.Tasks.Task<Exp_BomBillsofMaterialsServiceGetKeysResponse> getKeysAsync(Exp_BomBillsofMaterialsServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/delete", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/deleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/deleteAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_BomBillsofMaterialsServiceDeleteResponse delete(Exp_BomBillsofMaterialsServiceDeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/delete", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/deleteResponse")]
        System.Threading.Tasks.Task<Exp_BomBillsofMaterialsServiceDeleteResponse> deleteAsync(Exp_BomBillsofMaterialsServiceDeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/activate", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/activateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/activateAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_BomBillsofMaterialsServiceActivateResponse activate(Exp_BomBillsofMaterialsServiceActivateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/activate", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/activateResponse")]
        System.Threading.Tasks.Task<Exp_BomBillsofMaterialsServiceActivateResponse> activateAsync(Exp_BomBillsofMaterialsServiceActivateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/readResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/readAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_BomBillsofMaterialsServiceReadResponse read(Exp_BomBillsofMaterialsServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/readResponse")]
        System.Threading.Tasks.Task<Exp_BomBillsofMaterialsServiceReadResponse> readAsync(Exp_BomBillsofMaterialsServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/findKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/findKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_BomBillsofMaterialsServiceFindKeysResponse findKeys(Exp_BomBillsofMaterialsServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomBillsofMaterialsService/findKeysResponse")]
        System.Threading.Tasks.Task<Exp_BomBillsofMaterialsServiceFindKeysResponse> findKeysAsync(Exp_BomBillsofMaterialsServiceFindKeysRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", ConfigurationName="Ax2012RenlerioServices.Exp_LeanEntrySingleService")]
    public interface Exp_LeanEntrySingleService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/findResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/findAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_LeanEntrySingleServiceFindResponse find(Exp_LeanEntrySingleServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/findResponse")]
        System.Threading.Tasks.Task<Exp_LeanEntrySingleServiceFindResponse> findAsync(Exp_LeanEntrySingleServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/readResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/readAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_LeanEntrySingleServiceReadResponse read(Exp_LeanEntrySingleServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/readResponse")]
        System.Threading.Tasks.Task<Exp_LeanEntrySingleServiceReadResponse> readAsync(Exp_LeanEntrySingleServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/createResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/createAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_LeanEntrySingleServiceCreateResponse create(Exp_LeanEntrySingleServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/createResponse")]
        System.Threading.Tasks.Task<Exp_LeanEntrySingleServiceCreateResponse> createAsync(Exp_LeanEntrySingleServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/updateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/updateAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_LeanEntrySingleServiceUpdateResponse update(Exp_LeanEntrySingleServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_LeanEntrySingleService/updateResponse")]
        System.Threading.Tasks.Task<Exp_LeanEntrySingleServiceUpdateResponse> updateAsync(Exp_LeanEntrySingleServiceUpdateRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", ConfigurationName="Ax2012RenlerioServices.InventDimCombinationService")]
    public interface InventDimCombinationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/findResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/findAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InventDimCombinationServiceFindResponse find(InventDimCombinationServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/findResponse")]
        System.Threading.Tasks.Task<InventDimCombinationServiceFindResponse> findAsync(InventDimCombinationServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/getChangedKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/getChangedKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InventDimCombinationServiceGetChangedKeysResponse getChangedKeys(InventDimCombinationServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/getChangedKeysResponse")]
        System.Threading.Tasks.Task<InventDimCombinationServiceGetChangedKeysResponse> getChangedKeysAsync(InventDimCombinationServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/createResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/createAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InventDimCombinationServiceCreateResponse create(InventDimCombinationServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/createResponse")]
        System.Threading.Tasks.Task<InventDimCombinationServiceCreateResponse> createAsync(InventDimCombinationServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/getKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/getKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InventDimCombinationServiceGetKeysResponse getKeys(InventDimCombinationServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/getKeysResponse")]
        System.Threading.Tasks.Task<InventDimCombinationServiceGetKeysResponse> getKeysAsync(InventDimCombinationServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/readResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/readAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InventDimCombinationServiceReadResponse read(InventDimCombinationServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/readResponse")]
        System.Threading.Tasks.Task<InventDimCombinationServiceReadResponse> readAsync(InventDimCombinationServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/findKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/findKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InventDimCombinationServiceFindKeysResponse findKeys(InventDimCombinationServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/InventDimCombinationService/findKeysResponse")]
        System.Threading.Tasks.Task<InventDimCombinationServiceFindKeysResponse> findKeysAsync(InventDimCombinationServiceFindKeysRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", ConfigurationName="Ax2012RenlerioServices.ItemService")]
    public interface ItemService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/createResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/createAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ItemServiceCreateResponse create(ItemServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/createResponse")]
        System.Threading.Tasks.Task<ItemServiceCreateResponse> createAsync(ItemServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/findResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/findAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ItemServiceFindResponse find(ItemServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/findResponse")]
        System.Threading.Tasks.Task<ItemServiceFindResponse> findAsync(ItemServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/getChangedKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/getChangedKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ItemServiceGetChangedKeysResponse getChangedKeys(ItemServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/getChangedKeysResponse")]
        System.Threading.Tasks.Task<ItemServiceGetChangedKeysResponse> getChangedKeysAsync(ItemServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/getKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/getKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ItemServiceGetKeysResponse getKeys(ItemServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/getKeysResponse")]
        System.Threading.Tasks.Task<ItemServiceGetKeysResponse> getKeysAsync(ItemServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/findKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/findKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ItemServiceFindKeysResponse findKeys(ItemServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/findKeysResponse")]
        System.Threading.Tasks.Task<ItemServiceFindKeysResponse> findKeysAsync(ItemServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/readResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/readAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ItemServiceReadResponse read(ItemServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/ItemService/readResponse")]
        System.Threading.Tasks.Task<ItemServiceReadResponse> readAsync(ItemServiceReadRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", ConfigurationName="Ax2012RenlerioServices.SalesSalesQuotationService")]
    public interface SalesSalesQuotationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/getChangedKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/getChangedKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesSalesQuotationServiceGetChangedKeysResponse getChangedKeys(SalesSalesQuotationServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/getChangedKeysResponse")]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceGetChangedKeysResponse> getChangedKeysAsync(SalesSalesQuotationServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/getKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/getKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesSalesQuotationServiceGetKeysResponse getKeys(SalesSalesQuotationServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/getKeysResponse")]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceGetKeysResponse> getKeysAsync(SalesSalesQuotationServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/findResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/findAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesSalesQuotationServiceFindResponse find(SalesSalesQuotationServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/findResponse")]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceFindResponse> findAsync(SalesSalesQuotationServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/createResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/createAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesSalesQuotationServiceCreateResponse create(SalesSalesQuotationServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/createResponse")]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceCreateResponse> createAsync(SalesSalesQuotationServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/readResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/readAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesSalesQuotationServiceReadResponse read(SalesSalesQuotationServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/readResponse")]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceReadResponse> readAsync(SalesSalesQuotationServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/updateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/updateAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesSalesQuotationServiceUpdateResponse update(SalesSalesQuotationServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/updateResponse")]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceUpdateResponse> updateAsync(SalesSalesQuotationServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/delete", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/deleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/deleteAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesSalesQuotationServiceDeleteResponse delete(SalesSalesQuotationServiceDeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/delete", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/deleteResponse")]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceDeleteResponse> deleteAsync(SalesSalesQuotationServiceDeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/findKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/findKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesSalesQuotationServiceFindKeysResponse findKeys(SalesSalesQuotationServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/SalesSalesQuotationService/findKeysResponse")]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceFindKeysResponse> findKeysAsync(SalesSalesQuotationServiceFindKeysRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", ConfigurationName="Ax2012RenlerioServices.RoutesService")]
    public interface RoutesService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/findKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/findKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RoutesServiceFindKeysResponse findKeys(RoutesServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/findKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/findKeysResponse")]
        System.Threading.Tasks.Task<RoutesServiceFindKeysResponse> findKeysAsync(RoutesServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/createResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/createAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RoutesServiceCreateResponse create(RoutesServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/createResponse")]
        System.Threading.Tasks.Task<RoutesServiceCreateResponse> createAsync(RoutesServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/findResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/findAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RoutesServiceFindResponse find(RoutesServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/findResponse")]
        System.Threading.Tasks.Task<RoutesServiceFindResponse> findAsync(RoutesServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/updateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/updateAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RoutesServiceUpdateResponse update(RoutesServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/updateResponse")]
        System.Threading.Tasks.Task<RoutesServiceUpdateResponse> updateAsync(RoutesServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/getChangedKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/getChangedKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RoutesServiceGetChangedKeysResponse getChangedKeys(RoutesServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/getChangedKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/getChangedKeysResponse")]
        System.Threading.Tasks.Task<RoutesServiceGetChangedKeysResponse> getChangedKeysAsync(RoutesServiceGetChangedKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/getKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/getKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RoutesServiceGetKeysResponse getKeys(RoutesServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/getKeys", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/getKeysResponse")]
        System.Threading.Tasks.Task<RoutesServiceGetKeysResponse> getKeysAsync(RoutesServiceGetKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/readResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/readAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RoutesServiceReadResponse read(RoutesServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/RoutesService/readResponse")]
        System.Threading.Tasks.Task<RoutesServiceReadResponse> readAsync(RoutesServiceReadRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", ConfigurationName="Ax2012RenlerioServices.Exp_ItemValidationService")]
    public interface Exp_ItemValidationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/ActivateRoute", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/ActivateRouteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/ActivateRouteAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_ItemValidationServiceActivateRouteResponse ActivateRoute(Exp_ItemValidationServiceActivateRouteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/ActivateRoute", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/ActivateRouteResponse")]
        System.Threading.Tasks.Task<Exp_ItemValidationServiceActivateRouteResponse> ActivateRouteAsync(Exp_ItemValidationServiceActivateRouteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateDistinctProductVariant", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateDistinctProductVariantResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateDistinctProductVariantAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_ItemValidationServiceValidateDistinctProductVariantResponse validateDistinctProductVariant(Exp_ItemValidationServiceValidateDistinctProductVariantRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateDistinctProductVariant", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateDistinctProductVariantResponse")]
        System.Threading.Tasks.Task<Exp_ItemValidationServiceValidateDistinctProductVariantResponse> validateDistinctProductVariantAsync(Exp_ItemValidationServiceValidateDistinctProductVariantRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterColor", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterColorResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterColorAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_ItemValidationServiceValidateProductMasterColorResponse validateProductMasterColor(Exp_ItemValidationServiceValidateProductMasterColorRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterColor", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterColorResponse")]
        System.Threading.Tasks.Task<Exp_ItemValidationServiceValidateProductMasterColorResponse> validateProductMasterColorAsync(Exp_ItemValidationServiceValidateProductMasterColorRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/getActiveRouteVersionForItem", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/getActiveRouteVersionForItemResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/getActiveRouteVersionForItemAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_ItemValidationServiceGetActiveRouteVersionForItemResponse getActiveRouteVersionForItem(Exp_ItemValidationServiceGetActiveRouteVersionForItemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/getActiveRouteVersionForItem", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/getActiveRouteVersionForItemResponse")]
        System.Threading.Tasks.Task<Exp_ItemValidationServiceGetActiveRouteVersionForItemResponse> getActiveRouteVersionForItemAsync(Exp_ItemValidationServiceGetActiveRouteVersionForItemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterStyle", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterStyleResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterStyleAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_ItemValidationServiceValidateProductMasterStyleResponse validateProductMasterStyle(Exp_ItemValidationServiceValidateProductMasterStyleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterStyle", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterStyleResponse")]
        System.Threading.Tasks.Task<Exp_ItemValidationServiceValidateProductMasterStyleResponse> validateProductMasterStyleAsync(Exp_ItemValidationServiceValidateProductMasterStyleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterConfiguration", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterConfigurationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterConfigurationAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_ItemValidationServiceValidateProductMasterConfigurationResponse validateProductMasterConfiguration(Exp_ItemValidationServiceValidateProductMasterConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterConfiguration", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterConfigurationResponse")]
        System.Threading.Tasks.Task<Exp_ItemValidationServiceValidateProductMasterConfigurationResponse> validateProductMasterConfigurationAsync(Exp_ItemValidationServiceValidateProductMasterConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateInventDimCombination", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateInventDimCombinationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateInventDimCombinationAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_ItemValidationServiceValidateInventDimCombinationResponse validateInventDimCombination(Exp_ItemValidationServiceValidateInventDimCombinationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateInventDimCombination", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateInventDimCombinationResponse")]
        System.Threading.Tasks.Task<Exp_ItemValidationServiceValidateInventDimCombinationResponse> validateInventDimCombinationAsync(Exp_ItemValidationServiceValidateInventDimCombinationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/getActiveBomVersionForItem", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/getActiveBomVersionForItemResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/getActiveBomVersionForItemAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_ItemValidationServiceGetActiveBomVersionForItemResponse getActiveBomVersionForItem(Exp_ItemValidationServiceGetActiveBomVersionForItemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/getActiveBomVersionForItem", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/getActiveBomVersionForItemResponse")]
        System.Threading.Tasks.Task<Exp_ItemValidationServiceGetActiveBomVersionForItemResponse> getActiveBomVersionForItemAsync(Exp_ItemValidationServiceGetActiveBomVersionForItemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterSize", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterSizeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterSizeAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_ItemValidationServiceValidateProductMasterSizeResponse validateProductMasterSize(Exp_ItemValidationServiceValidateProductMasterSizeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterSize", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ItemValidationService/validateProductMasterSizeResponse")]
        System.Threading.Tasks.Task<Exp_ItemValidationServiceValidateProductMasterSizeResponse> validateProductMasterSizeAsync(Exp_ItemValidationServiceValidateProductMasterSizeRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductServiceFindKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductServiceFindKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public EcoResProductServiceFindKeysRequest() {
        }
        
        public EcoResProductServiceFindKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductServiceFindKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductServiceFindKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public EcoResProductServiceFindKeysResponse() {
        }
        
        public EcoResProductServiceFindKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductServiceUpdateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductServiceUpdateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProduct", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProduct")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdEcoResProduct EcoResProduct;
        
        public EcoResProductServiceUpdateRequest() {
        }
        
        public EcoResProductServiceUpdateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdEcoResProduct EcoResProduct) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
            this.EcoResProduct = EcoResProduct;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductServiceUpdateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductServiceUpdateResponse {
        
        public EcoResProductServiceUpdateResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductServiceGetChangedKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductServiceGetChangedKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public System.DateTime _changedDateTime;
        
        public EcoResProductServiceGetChangedKeysRequest() {
        }
        
        public EcoResProductServiceGetChangedKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
            this._changedDateTime = _changedDateTime;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductServiceGetChangedKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductServiceGetChangedKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;
        
        public EcoResProductServiceGetChangedKeysResponse() {
        }
        
        public EcoResProductServiceGetChangedKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage) {
            this.EntityKeyPage = EntityKeyPage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductServiceGetKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductServiceGetKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        public EcoResProductServiceGetKeysRequest() {
        }
        
        public EcoResProductServiceGetKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductServiceReadRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductServiceReadRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public EcoResProductServiceReadRequest() {
        }
        
        public EcoResProductServiceReadRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductServiceCreateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductServiceCreateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProduct", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProduct")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdEcoResProduct EcoResProduct;
        
        public EcoResProductServiceCreateRequest() {
        }
        
        public EcoResProductServiceCreateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdEcoResProduct EcoResProduct) {
            this.CallContext = CallContext;
            this.EcoResProduct = EcoResProduct;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductServiceCreateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductServiceCreateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public EcoResProductServiceCreateResponse() {
        }
        
        public EcoResProductServiceCreateResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductServiceFindRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductServiceFindRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public EcoResProductServiceFindRequest() {
        }
        
        public EcoResProductServiceFindRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceUpdateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceUpdateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesOrder", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesOrder")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder SalesOrder;
        
        public SalesOrderServiceUpdateRequest() {
        }
        
        public SalesOrderServiceUpdateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder SalesOrder) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
            this.SalesOrder = SalesOrder;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceUpdateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceUpdateResponse {
        
        public SalesOrderServiceUpdateResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceFindRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceFindRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public SalesOrderServiceFindRequest() {
        }
        
        public SalesOrderServiceFindRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceFindResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceFindResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesOrder", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesOrder")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder SalesOrder;
        
        public SalesOrderServiceFindResponse() {
        }
        
        public SalesOrderServiceFindResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder SalesOrder) {
            this.SalesOrder = SalesOrder;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceGetChangedKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceGetChangedKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public System.DateTime _changedDateTime;
        
        public SalesOrderServiceGetChangedKeysRequest() {
        }
        
        public SalesOrderServiceGetChangedKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
            this._changedDateTime = _changedDateTime;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceDeleteRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceDeleteRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public SalesOrderServiceDeleteRequest() {
        }
        
        public SalesOrderServiceDeleteRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceDeleteResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceDeleteResponse {
        
        public SalesOrderServiceDeleteResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceFindKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceFindKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public SalesOrderServiceFindKeysRequest() {
        }
        
        public SalesOrderServiceFindKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceFindKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceFindKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public SalesOrderServiceFindKeysResponse() {
        }
        
        public SalesOrderServiceFindKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceGetKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceGetKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        public SalesOrderServiceGetKeysRequest() {
        }
        
        public SalesOrderServiceGetKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceCreateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceCreateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesOrder", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesOrder")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder SalesOrder;
        
        public SalesOrderServiceCreateRequest() {
        }
        
        public SalesOrderServiceCreateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder SalesOrder) {
            this.CallContext = CallContext;
            this.SalesOrder = SalesOrder;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceCreateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceCreateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public SalesOrderServiceCreateResponse() {
        }
        
        public SalesOrderServiceCreateResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceReadRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceReadRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public SalesOrderServiceReadRequest() {
        }
        
        public SalesOrderServiceReadRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceReadResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesOrderServiceReadResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesOrder", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesOrder")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder SalesOrder;
        
        public SalesOrderServiceReadResponse() {
        }
        
        public SalesOrderServiceReadResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder SalesOrder) {
            this.SalesOrder = SalesOrder;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceFindRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceFindRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public EcoResProductMasterDimValueServiceFindRequest() {
        }
        
        public EcoResProductMasterDimValueServiceFindRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceFindResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceFindResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProductMasterDimValue", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProductMasterDimValue")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdEcoResProductMasterDimValue EcoResProductMasterDimValue;
        
        public EcoResProductMasterDimValueServiceFindResponse() {
        }
        
        public EcoResProductMasterDimValueServiceFindResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdEcoResProductMasterDimValue EcoResProductMasterDimValue) {
            this.EcoResProductMasterDimValue = EcoResProductMasterDimValue;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceUpdateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceUpdateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProductMasterDimValue", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProductMasterDimValue")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdEcoResProductMasterDimValue EcoResProductMasterDimValue;
        
        public EcoResProductMasterDimValueServiceUpdateRequest() {
        }
        
        public EcoResProductMasterDimValueServiceUpdateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdEcoResProductMasterDimValue EcoResProductMasterDimValue) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
            this.EcoResProductMasterDimValue = EcoResProductMasterDimValue;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceUpdateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceUpdateResponse {
        
        public EcoResProductMasterDimValueServiceUpdateResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceGetKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceGetKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        public EcoResProductMasterDimValueServiceGetKeysRequest() {
        }
        
        public EcoResProductMasterDimValueServiceGetKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceGetKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceGetKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;
        
        public EcoResProductMasterDimValueServiceGetKeysResponse() {
        }
        
        public EcoResProductMasterDimValueServiceGetKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage) {
            this.EntityKeyPage = EntityKeyPage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceReadRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceReadRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public EcoResProductMasterDimValueServiceReadRequest() {
        }
        
        public EcoResProductMasterDimValueServiceReadRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceReadResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceReadResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProductMasterDimValue", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProductMasterDimValue")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdEcoResProductMasterDimValue EcoResProductMasterDimValue;
        
        public EcoResProductMasterDimValueServiceReadResponse() {
        }
        
        public EcoResProductMasterDimValueServiceReadResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdEcoResProductMasterDimValue EcoResProductMasterDimValue) {
            this.EcoResProductMasterDimValue = EcoResProductMasterDimValue;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceFindKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceFindKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public EcoResProductMasterDimValueServiceFindKeysRequest() {
        }
        
        public EcoResProductMasterDimValueServiceFindKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceFindKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceFindKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public EcoResProductMasterDimValueServiceFindKeysResponse() {
        }
        
        public EcoResProductMasterDimValueServiceFindKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceCreateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceCreateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProductMasterDimValue", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProductMasterDimValue")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdEcoResProductMasterDimValue EcoResProductMasterDimValue;
        
        public EcoResProductMasterDimValueServiceCreateRequest() {
        }
        
        public EcoResProductMasterDimValueServiceCreateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdEcoResProductMasterDimValue EcoResProductMasterDimValue) {
            this.CallContext = CallContext;
            this.EcoResProductMasterDimValue = EcoResProductMasterDimValue;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceCreateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceCreateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public EcoResProductMasterDimValueServiceCreateResponse() {
        }
        
        public EcoResProductMasterDimValueServiceCreateResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceCreateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceCreateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BillsOfMaterials", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BillsOfMaterials")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BillsOfMaterials Exp_BillsOfMaterials;
        
        public Exp_BomBillsofMaterialsServiceCreateRequest() {
        }
        
        public Exp_BomBillsofMaterialsServiceCreateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BillsOfMaterials Exp_BillsOfMaterials) {
            this.CallContext = CallContext;
            this.Exp_BillsOfMaterials = Exp_BillsOfMaterials;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceCreateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceCreateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public Exp_BomBillsofMaterialsServiceCreateResponse() {
        }
        
        public Exp_BomBillsofMaterialsServiceCreateResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceGetChangedKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceGetChangedKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public System.DateTime _changedDateTime;
        
        public Exp_BomBillsofMaterialsServiceGetChangedKeysRequest() {
        }
        
        public Exp_BomBillsofMaterialsServiceGetChangedKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
            this._changedDateTime = _changedDateTime;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceGetChangedKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceGetChangedKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;
        
        public Exp_BomBillsofMaterialsServiceGetChangedKeysResponse() {
        }
        
        public Exp_BomBillsofMaterialsServiceGetChangedKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage) {
            this.EntityKeyPage = EntityKeyPage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceFindRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceFindRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public Exp_BomBillsofMaterialsServiceFindRequest() {
        }
        
        public Exp_BomBillsofMaterialsServiceFindRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceFindResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceFindResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BillsOfMaterials", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BillsOfMaterials")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BillsOfMaterials Exp_BillsOfMaterials;
        
        public Exp_BomBillsofMaterialsServiceFindResponse() {
        }
        
        public Exp_BomBillsofMaterialsServiceFindResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BillsOfMaterials Exp_BillsOfMaterials) {
            this.Exp_BillsOfMaterials = Exp_BillsOfMaterials;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceGetKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceGetKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        public Exp_BomBillsofMaterialsServiceGetKeysRequest() {
        }
        
        public Exp_BomBillsofMaterialsServiceGetKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceGetKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceGetKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;
        
        public Exp_BomBillsofMaterialsServiceGetKeysResponse() {
        }
        
        public Exp_BomBillsofMaterialsServiceGetKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage) {
            this.EntityKeyPage = EntityKeyPage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceDeleteRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceDeleteRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public Exp_BomBillsofMaterialsServiceDeleteRequest() {
        }
        
        public Exp_BomBillsofMaterialsServiceDeleteRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceDeleteResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceDeleteResponse {
        
        public Exp_BomBillsofMaterialsServiceDeleteResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceActivateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceActivateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public long _recId;
        
        public Exp_BomBillsofMaterialsServiceActivateRequest() {
        }
        
        public Exp_BomBillsofMaterialsServiceActivateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, long _recId) {
            this.CallContext = CallContext;
            this._recId = _recId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceActivateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceActivateResponse {
        
        public Exp_BomBillsofMaterialsServiceActivateResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceReadRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceReadRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public Exp_BomBillsofMaterialsServiceReadRequest() {
        }
        
        public Exp_BomBillsofMaterialsServiceReadRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceReadResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceReadResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BillsOfMaterials", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BillsOfMaterials")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BillsOfMaterials Exp_BillsOfMaterials;
        
        public Exp_BomBillsofMaterialsServiceReadResponse() {
        }
        
        public Exp_BomBillsofMaterialsServiceReadResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BillsOfMaterials Exp_BillsOfMaterials) {
            this.Exp_BillsOfMaterials = Exp_BillsOfMaterials;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceFindKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceFindKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public Exp_BomBillsofMaterialsServiceFindKeysRequest() {
        }
        
        public Exp_BomBillsofMaterialsServiceFindKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomBillsofMaterialsServiceFindKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomBillsofMaterialsServiceFindKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public Exp_BomBillsofMaterialsServiceFindKeysResponse() {
        }
        
        public Exp_BomBillsofMaterialsServiceFindKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_LeanEntrySingleServiceFindRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_LeanEntrySingleServiceFindRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public Exp_LeanEntrySingleServiceFindRequest() {
        }
        
        public Exp_LeanEntrySingleServiceFindRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_LeanEntrySingleServiceFindResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_LeanEntrySingleServiceFindResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_LeanEntrySingle", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_LeanEntrySingle")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle Exp_LeanEntrySingle;
        
        public Exp_LeanEntrySingleServiceFindResponse() {
        }
        
        public Exp_LeanEntrySingleServiceFindResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle Exp_LeanEntrySingle) {
            this.Exp_LeanEntrySingle = Exp_LeanEntrySingle;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_LeanEntrySingleServiceReadRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_LeanEntrySingleServiceReadRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public Exp_LeanEntrySingleServiceReadRequest() {
        }
        
        public Exp_LeanEntrySingleServiceReadRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_LeanEntrySingleServiceReadResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_LeanEntrySingleServiceReadResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_LeanEntrySingle", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_LeanEntrySingle")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle Exp_LeanEntrySingle;
        
        public Exp_LeanEntrySingleServiceReadResponse() {
        }
        
        public Exp_LeanEntrySingleServiceReadResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle Exp_LeanEntrySingle) {
            this.Exp_LeanEntrySingle = Exp_LeanEntrySingle;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_LeanEntrySingleServiceCreateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_LeanEntrySingleServiceCreateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_LeanEntrySingle", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_LeanEntrySingle")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle Exp_LeanEntrySingle;
        
        public Exp_LeanEntrySingleServiceCreateRequest() {
        }
        
        public Exp_LeanEntrySingleServiceCreateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle Exp_LeanEntrySingle) {
            this.CallContext = CallContext;
            this.Exp_LeanEntrySingle = Exp_LeanEntrySingle;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_LeanEntrySingleServiceCreateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_LeanEntrySingleServiceCreateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public Exp_LeanEntrySingleServiceCreateResponse() {
        }
        
        public Exp_LeanEntrySingleServiceCreateResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_LeanEntrySingleServiceUpdateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_LeanEntrySingleServiceUpdateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_LeanEntrySingle", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_LeanEntrySingle")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle Exp_LeanEntrySingle;
        
        public Exp_LeanEntrySingleServiceUpdateRequest() {
        }
        
        public Exp_LeanEntrySingleServiceUpdateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle Exp_LeanEntrySingle) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
            this.Exp_LeanEntrySingle = Exp_LeanEntrySingle;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_LeanEntrySingleServiceUpdateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_LeanEntrySingleServiceUpdateResponse {
        
        public Exp_LeanEntrySingleServiceUpdateResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InventDimCombinationServiceFindRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class InventDimCombinationServiceFindRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public InventDimCombinationServiceFindRequest() {
        }
        
        public InventDimCombinationServiceFindRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InventDimCombinationServiceFindResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class InventDimCombinationServiceFindResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/InventDimCombination", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/InventDimCombination")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdInventDimCombination InventDimCombination;
        
        public InventDimCombinationServiceFindResponse() {
        }
        
        public InventDimCombinationServiceFindResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdInventDimCombination InventDimCombination) {
            this.InventDimCombination = InventDimCombination;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InventDimCombinationServiceGetChangedKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class InventDimCombinationServiceGetChangedKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public System.DateTime _changedDateTime;
        
        public InventDimCombinationServiceGetChangedKeysRequest() {
        }
        
        public InventDimCombinationServiceGetChangedKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
            this._changedDateTime = _changedDateTime;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InventDimCombinationServiceGetChangedKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class InventDimCombinationServiceGetChangedKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;
        
        public InventDimCombinationServiceGetChangedKeysResponse() {
        }
        
        public InventDimCombinationServiceGetChangedKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage) {
            this.EntityKeyPage = EntityKeyPage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InventDimCombinationServiceCreateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class InventDimCombinationServiceCreateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/InventDimCombination", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/InventDimCombination")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdInventDimCombination InventDimCombination;
        
        public InventDimCombinationServiceCreateRequest() {
        }
        
        public InventDimCombinationServiceCreateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdInventDimCombination InventDimCombination) {
            this.CallContext = CallContext;
            this.InventDimCombination = InventDimCombination;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InventDimCombinationServiceCreateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class InventDimCombinationServiceCreateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public InventDimCombinationServiceCreateResponse() {
        }
        
        public InventDimCombinationServiceCreateResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InventDimCombinationServiceGetKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class InventDimCombinationServiceGetKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        public InventDimCombinationServiceGetKeysRequest() {
        }
        
        public InventDimCombinationServiceGetKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InventDimCombinationServiceGetKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class InventDimCombinationServiceGetKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;
        
        public InventDimCombinationServiceGetKeysResponse() {
        }
        
        public InventDimCombinationServiceGetKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage) {
            this.EntityKeyPage = EntityKeyPage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InventDimCombinationServiceReadRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class InventDimCombinationServiceReadRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public InventDimCombinationServiceReadRequest() {
        }
        
        public InventDimCombinationServiceReadRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InventDimCombinationServiceReadResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class InventDimCombinationServiceReadResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/InventDimCombination", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/InventDimCombination")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdInventDimCombination InventDimCombination;
        
        public InventDimCombinationServiceReadResponse() {
        }
        
        public InventDimCombinationServiceReadResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdInventDimCombination InventDimCombination) {
            this.InventDimCombination = InventDimCombination;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InventDimCombinationServiceFindKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class InventDimCombinationServiceFindKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public InventDimCombinationServiceFindKeysRequest() {
        }
        
        public InventDimCombinationServiceFindKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InventDimCombinationServiceFindKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class InventDimCombinationServiceFindKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public InventDimCombinationServiceFindKeysResponse() {
        }
        
        public InventDimCombinationServiceFindKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ItemServiceCreateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class ItemServiceCreateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Item", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Item")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdItem Item;
        
        public ItemServiceCreateRequest() {
        }
        
        public ItemServiceCreateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdItem Item) {
            this.CallContext = CallContext;
            this.Item = Item;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ItemServiceCreateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class ItemServiceCreateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public ItemServiceCreateResponse() {
        }
        
        public ItemServiceCreateResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ItemServiceFindRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class ItemServiceFindRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public ItemServiceFindRequest() {
        }
        
        public ItemServiceFindRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ItemServiceFindResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class ItemServiceFindResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Item", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Item")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdItem Item;
        
        public ItemServiceFindResponse() {
        }
        
        public ItemServiceFindResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdItem Item) {
            this.Item = Item;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ItemServiceGetChangedKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class ItemServiceGetChangedKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public System.DateTime _changedDateTime;
        
        public ItemServiceGetChangedKeysRequest() {
        }
        
        public ItemServiceGetChangedKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
            this._changedDateTime = _changedDateTime;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ItemServiceGetChangedKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class ItemServiceGetChangedKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;
        
        public ItemServiceGetChangedKeysResponse() {
        }
        
        public ItemServiceGetChangedKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage) {
            this.EntityKeyPage = EntityKeyPage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ItemServiceGetKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class ItemServiceGetKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        public ItemServiceGetKeysRequest() {
        }
        
        public ItemServiceGetKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ItemServiceGetKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class ItemServiceGetKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;
        
        public ItemServiceGetKeysResponse() {
        }
        
        public ItemServiceGetKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage) {
            this.EntityKeyPage = EntityKeyPage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ItemServiceFindKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class ItemServiceFindKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public ItemServiceFindKeysRequest() {
        }
        
        public ItemServiceFindKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ItemServiceFindKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class ItemServiceFindKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public ItemServiceFindKeysResponse() {
        }
        
        public ItemServiceFindKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ItemServiceReadRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class ItemServiceReadRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public ItemServiceReadRequest() {
        }
        
        public ItemServiceReadRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ItemServiceReadResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class ItemServiceReadResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Item", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Item")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdItem Item;
        
        public ItemServiceReadResponse() {
        }
        
        public ItemServiceReadResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdItem Item) {
            this.Item = Item;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceGetKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesSalesQuotationServiceGetKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        public SalesSalesQuotationServiceGetKeysRequest() {
        }
        
        public SalesSalesQuotationServiceGetKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceFindRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesSalesQuotationServiceFindRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public SalesSalesQuotationServiceFindRequest() {
        }
        
        public SalesSalesQuotationServiceFindRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceCreateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesSalesQuotationServiceCreateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesQuotation", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesQuotation")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesQuotation SalesQuotation;
        
        public SalesSalesQuotationServiceCreateRequest() {
        }
        
        public SalesSalesQuotationServiceCreateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesQuotation SalesQuotation) {
            this.CallContext = CallContext;
            this.SalesQuotation = SalesQuotation;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceCreateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesSalesQuotationServiceCreateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public SalesSalesQuotationServiceCreateResponse() {
        }
        
        public SalesSalesQuotationServiceCreateResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceReadRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesSalesQuotationServiceReadRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public SalesSalesQuotationServiceReadRequest() {
        }
        
        public SalesSalesQuotationServiceReadRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceUpdateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesSalesQuotationServiceUpdateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesQuotation", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesQuotation")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesQuotation SalesQuotation;
        
        public SalesSalesQuotationServiceUpdateRequest() {
        }
        
        public SalesSalesQuotationServiceUpdateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesQuotation SalesQuotation) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
            this.SalesQuotation = SalesQuotation;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceUpdateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesSalesQuotationServiceUpdateResponse {
        
        public SalesSalesQuotationServiceUpdateResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceDeleteRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesSalesQuotationServiceDeleteRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public SalesSalesQuotationServiceDeleteRequest() {
        }
        
        public SalesSalesQuotationServiceDeleteRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceDeleteResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesSalesQuotationServiceDeleteResponse {
        
        public SalesSalesQuotationServiceDeleteResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceFindKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesSalesQuotationServiceFindKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public SalesSalesQuotationServiceFindKeysRequest() {
        }
        
        public SalesSalesQuotationServiceFindKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceFindKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class SalesSalesQuotationServiceFindKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public SalesSalesQuotationServiceFindKeysResponse() {
        }
        
        public SalesSalesQuotationServiceFindKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceFindKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class RoutesServiceFindKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public RoutesServiceFindKeysRequest() {
        }
        
        public RoutesServiceFindKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceFindKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class RoutesServiceFindKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public RoutesServiceFindKeysResponse() {
        }
        
        public RoutesServiceFindKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceCreateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class RoutesServiceCreateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Routes", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Routes")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdRoutes Routes;
        
        public RoutesServiceCreateRequest() {
        }
        
        public RoutesServiceCreateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdRoutes Routes) {
            this.CallContext = CallContext;
            this.Routes = Routes;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceCreateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class RoutesServiceCreateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public RoutesServiceCreateResponse() {
        }
        
        public RoutesServiceCreateResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceFindRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class RoutesServiceFindRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public RoutesServiceFindRequest() {
        }
        
        public RoutesServiceFindRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceUpdateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class RoutesServiceUpdateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Routes", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Routes")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdRoutes Routes;
        
        public RoutesServiceUpdateRequest() {
        }
        
        public RoutesServiceUpdateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdRoutes Routes) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
            this.Routes = Routes;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceUpdateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class RoutesServiceUpdateResponse {
        
        public RoutesServiceUpdateResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceGetChangedKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class RoutesServiceGetChangedKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public System.DateTime _changedDateTime;
        
        public RoutesServiceGetChangedKeysRequest() {
        }
        
        public RoutesServiceGetChangedKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
            this._changedDateTime = _changedDateTime;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceGetKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class RoutesServiceGetKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        public RoutesServiceGetKeysRequest() {
        }
        
        public RoutesServiceGetKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceReadRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class RoutesServiceReadRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public RoutesServiceReadRequest() {
        }
        
        public RoutesServiceReadRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceActivateRouteRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceActivateRouteRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public long _recId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public string company;
        
        public Exp_ItemValidationServiceActivateRouteRequest() {
        }
        
        public Exp_ItemValidationServiceActivateRouteRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, long _recId, string company) {
            this.CallContext = CallContext;
            this._recId = _recId;
            this.company = company;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceActivateRouteResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceActivateRouteResponse {
        
        public Exp_ItemValidationServiceActivateRouteResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceValidateDistinctProductVariantRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceValidateDistinctProductVariantRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public string displayProductNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public string productMaster;
        
        public Exp_ItemValidationServiceValidateDistinctProductVariantRequest() {
        }
        
        public Exp_ItemValidationServiceValidateDistinctProductVariantRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string displayProductNumber, string productMaster) {
            this.CallContext = CallContext;
            this.displayProductNumber = displayProductNumber;
            this.productMaster = productMaster;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceValidateDistinctProductVariantResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceValidateDistinctProductVariantResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public bool response;
        
        public Exp_ItemValidationServiceValidateDistinctProductVariantResponse() {
        }
        
        public Exp_ItemValidationServiceValidateDistinctProductVariantResponse(bool response) {
            this.response = response;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceValidateProductMasterColorRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceValidateProductMasterColorRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public string productMaster;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public string colorId;
        
        public Exp_ItemValidationServiceValidateProductMasterColorRequest() {
        }
        
        public Exp_ItemValidationServiceValidateProductMasterColorRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string productMaster, string colorId) {
            this.CallContext = CallContext;
            this.productMaster = productMaster;
            this.colorId = colorId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceValidateProductMasterColorResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceValidateProductMasterColorResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public bool response;
        
        public Exp_ItemValidationServiceValidateProductMasterColorResponse() {
        }
        
        public Exp_ItemValidationServiceValidateProductMasterColorResponse(bool response) {
            this.response = response;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceGetActiveRouteVersionForItemResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceGetActiveRouteVersionForItemResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public string response;
        
        public Exp_ItemValidationServiceGetActiveRouteVersionForItemResponse() {
        }
        
        public Exp_ItemValidationServiceGetActiveRouteVersionForItemResponse(string response) {
            this.response = response;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceValidateProductMasterStyleRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceValidateProductMasterStyleRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public string productMaster;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public string styleId;
        
        public Exp_ItemValidationServiceValidateProductMasterStyleRequest() {
        }
        
        public Exp_ItemValidationServiceValidateProductMasterStyleRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string productMaster, string styleId) {
            this.CallContext = CallContext;
            this.productMaster = productMaster;
            this.styleId = styleId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceValidateProductMasterStyleResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceValidateProductMasterStyleResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public bool response;
        
        public Exp_ItemValidationServiceValidateProductMasterStyleResponse() {
        }
        
        public Exp_ItemValidationServiceValidateProductMasterStyleResponse(bool response) {
            this.response = response;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceValidateProductMasterConfigurationRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceValidateProductMasterConfigurationRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public string productMaster;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public string configId;
        
        public Exp_ItemValidationServiceValidateProductMasterConfigurationRequest() {
        }
        
        public Exp_ItemValidationServiceValidateProductMasterConfigurationRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string productMaster, string configId) {
            this.CallContext = CallContext;
            this.productMaster = productMaster;
            this.configId = configId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceValidateProductMasterConfigurationResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceValidateProductMasterConfigurationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public bool response;
        
        public Exp_ItemValidationServiceValidateProductMasterConfigurationResponse() {
        }
        
        public Exp_ItemValidationServiceValidateProductMasterConfigurationResponse(bool response) {
            this.response = response;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceValidateInventDimCombinationRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceValidateInventDimCombinationRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public string displayProductNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public string company;
        
        public Exp_ItemValidationServiceValidateInventDimCombinationRequest() {
        }
        
        public Exp_ItemValidationServiceValidateInventDimCombinationRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string displayProductNumber, string company) {
            this.CallContext = CallContext;
            this.displayProductNumber = displayProductNumber;
            this.company = company;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceValidateInventDimCombinationResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceValidateInventDimCombinationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public bool response;
        
        public Exp_ItemValidationServiceValidateInventDimCombinationResponse() {
        }
        
        public Exp_ItemValidationServiceValidateInventDimCombinationResponse(bool response) {
            this.response = response;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceGetActiveBomVersionForItemResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceGetActiveBomVersionForItemResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public string response;
        
        public Exp_ItemValidationServiceGetActiveBomVersionForItemResponse() {
        }
        
        public Exp_ItemValidationServiceGetActiveBomVersionForItemResponse(string response) {
            this.response = response;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceValidateProductMasterSizeRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceValidateProductMasterSizeRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public string productMaster;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public string sizeId;
        
        public Exp_ItemValidationServiceValidateProductMasterSizeRequest() {
        }
        
        public Exp_ItemValidationServiceValidateProductMasterSizeRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string productMaster, string sizeId) {
            this.CallContext = CallContext;
            this.productMaster = productMaster;
            this.sizeId = sizeId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceValidateProductMasterSizeResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ItemValidationServiceValidateProductMasterSizeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public bool response;
        
        public Exp_ItemValidationServiceValidateProductMasterSizeResponse() {
        }
        
        public Exp_ItemValidationServiceValidateProductMasterSizeResponse(bool response) {
            this.response = response;
        }
    }
}
