// The Exp_BomConfigService document service (configurations' BOM and route XML by hash), as svcutil
// writes it from the service's WSDL.
namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", ConfigurationName="Ax2012RenlerioServices.Exp_BomConfigService")]
    public interface Exp_BomConfigService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/createResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/createAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceCreateResponse create(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/findResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/findAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceFindResponse find(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/readResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/readAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceReadResponse read(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/updateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/updateAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceUpdateResponse update(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/delete", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/deleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_BomConfigService/deleteAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceDeleteResponse delete(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceDeleteRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface Exp_BomConfigServiceChannel : Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigService, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceCreateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomConfigServiceCreateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BomConfig Exp_BomConfig;
        
        public Exp_BomConfigServiceCreateRequest() {
        }
        
        public Exp_BomConfigServiceCreateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BomConfig Exp_BomConfig) {
            this.CallContext = CallContext;
            this.Exp_BomConfig = Exp_BomConfig;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceCreateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomConfigServiceCreateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public Exp_BomConfigServiceCreateResponse() {
        }
        
        public Exp_BomConfigServiceCreateResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceFindRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomConfigServiceFindRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public Exp_BomConfigServiceFindRequest() {
        }
        
        public Exp_BomConfigServiceFindRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceFindResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomConfigServiceFindResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BomConfig Exp_BomConfig;
        
        public Exp_BomConfigServiceFindResponse() {
        }
        
        public Exp_BomConfigServiceFindResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BomConfig Exp_BomConfig) {
            this.Exp_BomConfig = Exp_BomConfig;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceReadRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomConfigServiceReadRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public Exp_BomConfigServiceReadRequest() {
        }
        
        public Exp_BomConfigServiceReadRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceReadResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomConfigServiceReadResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BomConfig Exp_BomConfig;
        
        public Exp_BomConfigServiceReadResponse() {
        }
        
        public Exp_BomConfigServiceReadResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BomConfig Exp_BomConfig) {
            this.Exp_BomConfig = Exp_BomConfig;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceUpdateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomConfigServiceUpdateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BomConfig Exp_BomConfig;
        
        public Exp_BomConfigServiceUpdateRequest() {
        }
        
        public Exp_BomConfigServiceUpdateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BomConfig Exp_BomConfig) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
            this.Exp_BomConfig = Exp_BomConfig;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceUpdateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomConfigServiceUpdateResponse {
        
        public Exp_BomConfigServiceUpdateResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceDeleteRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomConfigServiceDeleteRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public Exp_BomConfigServiceDeleteRequest() {
        }
        
        public Exp_BomConfigServiceDeleteRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceDeleteResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_BomConfigServiceDeleteResponse {
        
        public Exp_BomConfigServiceDeleteResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class Exp_BomConfigServiceClient : System.ServiceModel.ClientBase<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigService>, Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigService {
        
        public Exp_BomConfigServiceClient() {
        }
        
        public Exp_BomConfigServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Exp_BomConfigServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Exp_BomConfigServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Exp_BomConfigServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceCreateResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigService.create(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceCreateRequest request) {
            return base.Channel.create(request);
        }
        
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] create(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BomConfig Exp_BomConfig) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceCreateRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.Exp_BomConfig = Exp_BomConfig;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceCreateResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigService)(this)).create(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceFindResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigService.find(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceFindRequest request) {
            return base.Channel.find(request);
        }
        
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BomConfig find(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceFindRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceFindResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigService)(this)).find(inValue);
            return retVal.Exp_BomConfig;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceReadResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigService.read(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceReadRequest request) {
            return base.Channel.read(request);
        }
        
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BomConfig read(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceReadRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceReadResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigService)(this)).read(inValue);
            return retVal.Exp_BomConfig;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceUpdateResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigService.update(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceUpdateRequest request) {
            return base.Channel.update(request);
        }
        
        public void update(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_BomConfig Exp_BomConfig) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceUpdateRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.Exp_BomConfig = Exp_BomConfig;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceUpdateResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigService)(this)).update(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceDeleteResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigService.delete(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceDeleteRequest request) {
            return base.Channel.delete(request);
        }
        
        public void delete(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceDeleteRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceDeleteRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigServiceDeleteResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomConfigService)(this)).delete(inValue);
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig")]
    public partial class AxdExp_BomConfig : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.Nullable<AxdEnum_boolean> clearNilFieldsOnUpdateField;
        
        private bool clearNilFieldsOnUpdateFieldSpecified;
        
        private System.Nullable<AxdEnum_XMLDocPurpose> docPurposeField;
        
        private bool docPurposeFieldSpecified;
        
        private string senderIdField;
        
        private AxdEntity_Exp_BomConfigurationTable[] exp_BomConfigurationTableField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public System.Nullable<AxdEnum_boolean> ClearNilFieldsOnUpdate {
            get {
                return this.clearNilFieldsOnUpdateField;
            }
            set {
                this.clearNilFieldsOnUpdateField = value;
                this.RaisePropertyChanged("ClearNilFieldsOnUpdate");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ClearNilFieldsOnUpdateSpecified {
            get {
                return this.clearNilFieldsOnUpdateFieldSpecified;
            }
            set {
                this.clearNilFieldsOnUpdateFieldSpecified = value;
                this.RaisePropertyChanged("ClearNilFieldsOnUpdateSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public System.Nullable<AxdEnum_XMLDocPurpose> DocPurpose {
            get {
                return this.docPurposeField;
            }
            set {
                this.docPurposeField = value;
                this.RaisePropertyChanged("DocPurpose");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DocPurposeSpecified {
            get {
                return this.docPurposeFieldSpecified;
            }
            set {
                this.docPurposeFieldSpecified = value;
                this.RaisePropertyChanged("DocPurposeSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string SenderId {
            get {
                return this.senderIdField;
            }
            set {
                this.senderIdField = value;
                this.RaisePropertyChanged("SenderId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Exp_BomConfigurationTable", Order=3)]
        public AxdEntity_Exp_BomConfigurationTable[] Exp_BomConfigurationTable {
            get {
                return this.exp_BomConfigurationTableField;
            }
            set {
                this.exp_BomConfigurationTableField = value;
                this.RaisePropertyChanged("Exp_BomConfigurationTable");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig")]
    public partial class AxdEntity_Exp_BomConfigurationTable : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string _DocumentHashField;
        
        private string configIdField;
        
        private string expBomRouteHashField;
        
        private string expBomRouteTypeField;
        
        private string expBomRouteXmlField;
        
        private string inventDimIdField;
        
        private string itemIdField;
        
        private System.Nullable<long> recIdField;
        
        private bool recIdFieldSpecified;
        
        private string refRecIdField;
        
        private string classField;
        
        private AxdEnum_AxdEntityAction actionField;
        
        private bool actionFieldSpecified;
        
        public AxdEntity_Exp_BomConfigurationTable() {
            this.classField = "entity";
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string _DocumentHash {
            get {
                return this._DocumentHashField;
            }
            set {
                this._DocumentHashField = value;
                this.RaisePropertyChanged("_DocumentHash");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string ConfigId {
            get {
                return this.configIdField;
            }
            set {
                this.configIdField = value;
                this.RaisePropertyChanged("ConfigId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string ExpBomRouteHash {
            get {
                return this.expBomRouteHashField;
            }
            set {
                this.expBomRouteHashField = value;
                this.RaisePropertyChanged("ExpBomRouteHash");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string ExpBomRouteType {
            get {
                return this.expBomRouteTypeField;
            }
            set {
                this.expBomRouteTypeField = value;
                this.RaisePropertyChanged("ExpBomRouteType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string ExpBomRouteXml {
            get {
                return this.expBomRouteXmlField;
            }
            set {
                this.expBomRouteXmlField = value;
                this.RaisePropertyChanged("ExpBomRouteXml");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string InventDimId {
            get {
                return this.inventDimIdField;
            }
            set {
                this.inventDimIdField = value;
                this.RaisePropertyChanged("InventDimId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string ItemId {
            get {
                return this.itemIdField;
            }
            set {
                this.itemIdField = value;
                this.RaisePropertyChanged("ItemId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=7)]
        public System.Nullable<long> RecId {
            get {
                return this.recIdField;
            }
            set {
                this.recIdField = value;
                this.RaisePropertyChanged("RecId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RecIdSpecified {
            get {
                return this.recIdFieldSpecified;
            }
            set {
                this.recIdFieldSpecified = value;
                this.RaisePropertyChanged("RecIdSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string RefRecId {
            get {
                return this.refRecIdField;
            }
            set {
                this.refRecIdField = value;
                this.RaisePropertyChanged("RefRecId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string @class {
            get {
                return this.classField;
            }
            set {
                this.classField = value;
                this.RaisePropertyChanged("class");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public AxdEnum_AxdEntityAction action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
                this.RaisePropertyChanged("action");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool actionSpecified {
            get {
                return this.actionFieldSpecified;
            }
            set {
                this.actionFieldSpecified = value;
                this.RaisePropertyChanged("actionSpecified");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
