// The Exp_ConfigurationService document service (the configuration XML stored in AX), as svcutil
// writes it from the service's WSDL.
namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", ConfigurationName="Ax2012RenlerioServices.Exp_ConfigurationService")]
    public interface Exp_ConfigurationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/create", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/createResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/createAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceCreateResponse create(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/find", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/findResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/findAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceFindResponse find(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/read", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/readResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/readAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceReadResponse read(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/update", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/updateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/updateAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceUpdateResponse update(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/delete", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/deleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigurationService/deleteAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceDeleteResponse delete(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceDeleteRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface Exp_ConfigurationServiceChannel : Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationService, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceCreateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceCreateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_Configuration Exp_Configuration;
        
        public Exp_ConfigurationServiceCreateRequest() {
        }
        
        public Exp_ConfigurationServiceCreateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_Configuration Exp_Configuration) {
            this.CallContext = CallContext;
            this.Exp_Configuration = Exp_Configuration;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceCreateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceCreateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public Exp_ConfigurationServiceCreateResponse() {
        }
        
        public Exp_ConfigurationServiceCreateResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceFindRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceFindRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria;
        
        public Exp_ConfigurationServiceFindRequest() {
        }
        
        public Exp_ConfigurationServiceFindRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            this.CallContext = CallContext;
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceFindResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceFindResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_Configuration Exp_Configuration;
        
        public Exp_ConfigurationServiceFindResponse() {
        }
        
        public Exp_ConfigurationServiceFindResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_Configuration Exp_Configuration) {
            this.Exp_Configuration = Exp_Configuration;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceReadRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceReadRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public Exp_ConfigurationServiceReadRequest() {
        }
        
        public Exp_ConfigurationServiceReadRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceReadResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceReadResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_Configuration Exp_Configuration;
        
        public Exp_ConfigurationServiceReadResponse() {
        }
        
        public Exp_ConfigurationServiceReadResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_Configuration Exp_Configuration) {
            this.Exp_Configuration = Exp_Configuration;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceUpdateRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceUpdateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_Configuration Exp_Configuration;
        
        public Exp_ConfigurationServiceUpdateRequest() {
        }
        
        public Exp_ConfigurationServiceUpdateRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_Configuration Exp_Configuration) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
            this.Exp_Configuration = Exp_Configuration;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceUpdateResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceUpdateResponse {
        
        public Exp_ConfigurationServiceUpdateResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceDeleteRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceDeleteRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList;
        
        public Exp_ConfigurationServiceDeleteRequest() {
        }
        
        public Exp_ConfigurationServiceDeleteRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            this.CallContext = CallContext;
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceDeleteResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceDeleteResponse {
        
        public Exp_ConfigurationServiceDeleteResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class Exp_ConfigurationServiceClient : System.ServiceModel.ClientBase<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationService>, Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationService {
        
        public Exp_ConfigurationServiceClient() {
        }
        
        public Exp_ConfigurationServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Exp_ConfigurationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Exp_ConfigurationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Exp_ConfigurationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceCreateResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationService.create(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceCreateRequest request) {
            return base.Channel.create(request);
        }
        
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] create(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_Configuration Exp_Configuration) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceCreateRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.Exp_Configuration = Exp_Configuration;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceCreateResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationService)(this)).create(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceFindResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationService.find(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceFindRequest request) {
            return base.Channel.find(request);
        }
        
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_Configuration find(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceFindRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceFindResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationService)(this)).find(inValue);
            return retVal.Exp_Configuration;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceReadResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationService.read(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceReadRequest request) {
            return base.Channel.read(request);
        }
        
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_Configuration read(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceReadRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceReadResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationService)(this)).read(inValue);
            return retVal.Exp_Configuration;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceUpdateResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationService.update(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceUpdateRequest request) {
            return base.Channel.update(request);
        }
        
        public void update(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_Configuration Exp_Configuration) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceUpdateRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.Exp_Configuration = Exp_Configuration;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceUpdateResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationService)(this)).update(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceDeleteResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationService.delete(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceDeleteRequest request) {
            return base.Channel.delete(request);
        }
        
        public void delete(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceDeleteRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceDeleteRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationServiceDeleteResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigurationService)(this)).delete(inValue);
        }
    }
}
