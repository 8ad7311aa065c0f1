// Service contracts and message contracts of the Ax2009Exp_BomConfigService service reference, as svcutil writes
// them from the services' WSDL: one request and one response message an operation.
namespace Renlerio.MSAx.Core.Ax2009Exp_BomConfigService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org", ConfigurationName="Ax2009Exp_BomConfigService.Exp_BomConfigService")]
    public interface Exp_BomConfigService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_BomConfigService/find", ReplyAction="http://tempuri.org/Exp_BomConfigService/findResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AifFault), Action="http://tempuri.org/Exp_BomConfigService/findAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_BomConfigServiceFindResponse find(Exp_BomConfigServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_BomConfigService/find", ReplyAction="http://tempuri.org/Exp_BomConfigService/findResponse")]
        System.Threading.Tasks.Task<Exp_BomConfigServiceFindResponse> findAsync(Exp_BomConfigServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_BomConfigService/update", ReplyAction="http://tempuri.org/Exp_BomConfigService/updateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AifFault), Action="http://tempuri.org/Exp_BomConfigService/updateAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        updateResponse update(Exp_BomConfigServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_BomConfigService/update", ReplyAction="http://tempuri.org/Exp_BomConfigService/updateResponse")]
        System.Threading.Tasks.Task<updateResponse> updateAsync(Exp_BomConfigServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_BomConfigService/create", ReplyAction="http://tempuri.org/Exp_BomConfigService/createResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AifFault), Action="http://tempuri.org/Exp_BomConfigService/createAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_BomConfigServiceCreateResponse create(Exp_BomConfigServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_BomConfigService/create", ReplyAction="http://tempuri.org/Exp_BomConfigService/createResponse")]
        System.Threading.Tasks.Task<Exp_BomConfigServiceCreateResponse> createAsync(Exp_BomConfigServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_BomConfigService/delete", ReplyAction="http://tempuri.org/Exp_BomConfigService/deleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AifFault), Action="http://tempuri.org/Exp_BomConfigService/deleteAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        deleteResponse delete(Exp_BomConfigServiceDeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_BomConfigService/delete", ReplyAction="http://tempuri.org/Exp_BomConfigService/deleteResponse")]
        System.Threading.Tasks.Task<deleteResponse> deleteAsync(Exp_BomConfigServiceDeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_BomConfigService/findKeys", ReplyAction="http://tempuri.org/Exp_BomConfigService/findKeysResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AifFault), Action="http://tempuri.org/Exp_BomConfigService/findKeysAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_BomConfigServiceFindKeysResponse findKeys(Exp_BomConfigServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_BomConfigService/findKeys", ReplyAction="http://tempuri.org/Exp_BomConfigService/findKeysResponse")]
        System.Threading.Tasks.Task<Exp_BomConfigServiceFindKeysResponse> findKeysAsync(Exp_BomConfigServiceFindKeysRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_BomConfigService/read", ReplyAction="http://tempuri.org/Exp_BomConfigService/readResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AifFault), Action="http://tempuri.org/Exp_BomConfigService/readAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Exp_BomConfigServiceReadResponse read(Exp_BomConfigServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_BomConfigService/read", ReplyAction="http://tempuri.org/Exp_BomConfigService/readResponse")]
        System.Threading.Tasks.Task<Exp_BomConfigServiceReadResponse> readAsync(Exp_BomConfigServiceReadRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceFindRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_BomConfigServiceFindRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.QueryCriteria QueryCriteria;
        
        public Exp_BomConfigServiceFindRequest() {
        }
        
        public Exp_BomConfigServiceFindRequest(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.QueryCriteria QueryCriteria) {
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceFindResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_BomConfigServiceFindResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig")]
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig Exp_BomConfig;
        
        public Exp_BomConfigServiceFindResponse() {
        }
        
        public Exp_BomConfigServiceFindResponse(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig Exp_BomConfig) {
            this.Exp_BomConfig = Exp_BomConfig;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceUpdateRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_BomConfigServiceUpdateRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig")]
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig Exp_BomConfig;
        
        public Exp_BomConfigServiceUpdateRequest() {
        }
        
        public Exp_BomConfigServiceUpdateRequest(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig Exp_BomConfig) {
            this.EntityKeyList = EntityKeyList;
            this.Exp_BomConfig = Exp_BomConfig;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class updateResponse {
        
        public updateResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceCreateResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_BomConfigServiceCreateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList;
        
        public Exp_BomConfigServiceCreateResponse() {
        }
        
        public Exp_BomConfigServiceCreateResponse(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceDeleteRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_BomConfigServiceDeleteRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList;
        
        public Exp_BomConfigServiceDeleteRequest() {
        }
        
        public Exp_BomConfigServiceDeleteRequest(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class deleteResponse {
        
        public deleteResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceFindKeysRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_BomConfigServiceFindKeysRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.QueryCriteria QueryCriteria;
        
        public Exp_BomConfigServiceFindKeysRequest() {
        }
        
        public Exp_BomConfigServiceFindKeysRequest(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.QueryCriteria QueryCriteria) {
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceFindKeysResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_BomConfigServiceFindKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList;
        
        public Exp_BomConfigServiceFindKeysResponse() {
        }
        
        public Exp_BomConfigServiceFindKeysResponse(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceReadRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_BomConfigServiceReadRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList;
        
        public Exp_BomConfigServiceReadRequest() {
        }
        
        public Exp_BomConfigServiceReadRequest(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
}
