// The AX 2009 Exp_ConfigurationService document service (the configuration XML stored in AX), as
// svcutil writes it from the service's WSDL.
namespace Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org", ConfigurationName="Ax2009Exp_ConfigurationService.Exp_ConfigurationService")]
    public interface Exp_ConfigurationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_ConfigurationService/create", ReplyAction="http://tempuri.org/Exp_ConfigurationService/createResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AifFault), Action="http://tempuri.org/Exp_ConfigurationService/createAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceCreateResponse create(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_ConfigurationService/find", ReplyAction="http://tempuri.org/Exp_ConfigurationService/findResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AifFault), Action="http://tempuri.org/Exp_ConfigurationService/findAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceFindResponse find(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_ConfigurationService/read", ReplyAction="http://tempuri.org/Exp_ConfigurationService/readResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AifFault), Action="http://tempuri.org/Exp_ConfigurationService/readAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceReadResponse read(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceReadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_ConfigurationService/update", ReplyAction="http://tempuri.org/Exp_ConfigurationService/updateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AifFault), Action="http://tempuri.org/Exp_ConfigurationService/updateAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceUpdateResponse update(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Exp_ConfigurationService/delete", ReplyAction="http://tempuri.org/Exp_ConfigurationService/deleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AifFault), Action="http://tempuri.org/Exp_ConfigurationService/deleteAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceDeleteResponse delete(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceDeleteRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface Exp_ConfigurationServiceChannel : Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationService, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceCreateRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceCreateRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration")]
        public Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AxdExp_Configuration Exp_Configuration;
        
        public Exp_ConfigurationServiceCreateRequest() {
        }
        
        public Exp_ConfigurationServiceCreateRequest(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AxdExp_Configuration Exp_Configuration) {
            this.Exp_Configuration = Exp_Configuration;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceCreateResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceCreateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.EntityKey[] EntityKeyList;
        
        public Exp_ConfigurationServiceCreateResponse() {
        }
        
        public Exp_ConfigurationServiceCreateResponse(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceFindRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceFindRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
        public Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.QueryCriteria QueryCriteria;
        
        public Exp_ConfigurationServiceFindRequest() {
        }
        
        public Exp_ConfigurationServiceFindRequest(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.QueryCriteria QueryCriteria) {
            this.QueryCriteria = QueryCriteria;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceFindResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceFindResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration")]
        public Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AxdExp_Configuration Exp_Configuration;
        
        public Exp_ConfigurationServiceFindResponse() {
        }
        
        public Exp_ConfigurationServiceFindResponse(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AxdExp_Configuration Exp_Configuration) {
            this.Exp_Configuration = Exp_Configuration;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceReadRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceReadRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.EntityKey[] EntityKeyList;
        
        public Exp_ConfigurationServiceReadRequest() {
        }
        
        public Exp_ConfigurationServiceReadRequest(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceReadResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceReadResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration")]
        public Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AxdExp_Configuration Exp_Configuration;
        
        public Exp_ConfigurationServiceReadResponse() {
        }
        
        public Exp_ConfigurationServiceReadResponse(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AxdExp_Configuration Exp_Configuration) {
            this.Exp_Configuration = Exp_Configuration;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceUpdateRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceUpdateRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.EntityKey[] EntityKeyList;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration")]
        public Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AxdExp_Configuration Exp_Configuration;
        
        public Exp_ConfigurationServiceUpdateRequest() {
        }
        
        public Exp_ConfigurationServiceUpdateRequest(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AxdExp_Configuration Exp_Configuration) {
            this.EntityKeyList = EntityKeyList;
            this.Exp_Configuration = Exp_Configuration;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceUpdateResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceUpdateResponse {
        
        public Exp_ConfigurationServiceUpdateResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceDeleteRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceDeleteRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKeyList")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.EntityKey[] EntityKeyList;
        
        public Exp_ConfigurationServiceDeleteRequest() {
        }
        
        public Exp_ConfigurationServiceDeleteRequest(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.EntityKey[] EntityKeyList) {
            this.EntityKeyList = EntityKeyList;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigurationServiceDeleteResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class Exp_ConfigurationServiceDeleteResponse {
        
        public Exp_ConfigurationServiceDeleteResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class Exp_ConfigurationServiceClient : System.ServiceModel.ClientBase<Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationService>, Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationService {
        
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
        Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceCreateResponse Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationService.create(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceCreateRequest request) {
            return base.Channel.create(request);
        }
        
        public Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.EntityKey[] create(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AxdExp_Configuration Exp_Configuration) {
            Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceCreateRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceCreateRequest();
            inValue.Exp_Configuration = Exp_Configuration;
            Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceCreateResponse retVal = ((Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationService)(this)).create(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceFindResponse Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationService.find(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceFindRequest request) {
            return base.Channel.find(request);
        }
        
        public Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AxdExp_Configuration find(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.QueryCriteria QueryCriteria) {
            Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceFindRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceFindRequest();
            inValue.QueryCriteria = QueryCriteria;
            Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceFindResponse retVal = ((Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationService)(this)).find(inValue);
            return retVal.Exp_Configuration;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceReadResponse Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationService.read(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceReadRequest request) {
            return base.Channel.read(request);
        }
        
        public Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AxdExp_Configuration read(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.EntityKey[] EntityKeyList) {
            Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceReadRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceReadRequest();
            inValue.EntityKeyList = EntityKeyList;
            Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceReadResponse retVal = ((Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationService)(this)).read(inValue);
            return retVal.Exp_Configuration;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceUpdateResponse Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationService.update(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceUpdateRequest request) {
            return base.Channel.update(request);
        }
        
        public void update(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.AxdExp_Configuration Exp_Configuration) {
            Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceUpdateRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceUpdateRequest();
            inValue.EntityKeyList = EntityKeyList;
            inValue.Exp_Configuration = Exp_Configuration;
            Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceUpdateResponse retVal = ((Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationService)(this)).update(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceDeleteResponse Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationService.delete(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceDeleteRequest request) {
            return base.Channel.delete(request);
        }
        
        public void delete(Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.EntityKey[] EntityKeyList) {
            Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceDeleteRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceDeleteRequest();
            inValue.EntityKeyList = EntityKeyList;
            Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationServiceDeleteResponse retVal = ((Renlerio.MSAx.Core.Ax2009Exp_ConfigurationService.Exp_ConfigurationService)(this)).delete(inValue);
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKey")]
    public partial class EntityKey : object, System.ComponentModel.INotifyPropertyChanged {
        
        private KeyField[] keyDataField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public KeyField[] KeyData {
            get {
                return this.keyDataField;
            }
            set {
                this.keyDataField = value;
                this.RaisePropertyChanged("KeyData");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/EntityKey")]
    public partial class KeyField : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string fieldField;
        
        private string valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Field {
            get {
                return this.fieldField;
            }
            set {
                this.fieldField = value;
                this.RaisePropertyChanged("Field");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
                this.RaisePropertyChanged("Value");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
    public partial class QueryCriteria : object, System.ComponentModel.INotifyPropertyChanged {
        
        private CriteriaElement[] criteriaElementField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CriteriaElement", Order=0)]
        public CriteriaElement[] CriteriaElement {
            get {
                return this.criteriaElementField;
            }
            set {
                this.criteriaElementField = value;
                this.RaisePropertyChanged("CriteriaElement");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
    public partial class CriteriaElement : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string dataSourceNameField;
        
        private string fieldNameField;
        
        private Operator operatorField;
        
        private string value1Field;
        
        private string value2Field;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string DataSourceName {
            get {
                return this.dataSourceNameField;
            }
            set {
                this.dataSourceNameField = value;
                this.RaisePropertyChanged("DataSourceName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string FieldName {
            get {
                return this.fieldNameField;
            }
            set {
                this.fieldNameField = value;
                this.RaisePropertyChanged("FieldName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public Operator Operator {
            get {
                return this.operatorField;
            }
            set {
                this.operatorField = value;
                this.RaisePropertyChanged("Operator");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Value1 {
            get {
                return this.value1Field;
            }
            set {
                this.value1Field = value;
                this.RaisePropertyChanged("Value1");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string Value2 {
            get {
                return this.value2Field;
            }
            set {
                this.value2Field = value;
                this.RaisePropertyChanged("Value2");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2006/02/documents/QueryCriteria")]
    public enum Operator {
        
        /// <remarks/>
        Equal,
        
        /// <remarks/>
        NotEqual,
        
        /// <remarks/>
        Greater,
        
        /// <remarks/>
        GreaterOrEqual,
        
        /// <remarks/>
        Less,
        
        /// <remarks/>
        LessOrEqual,
        
        /// <remarks/>
        Range,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
    public partial class AifFault : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string customDetailXmlField;
        
        private FaultMessageList[] faultMessageListArrayField;
        
        private InfologMessage[] infologMessageListField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CustomDetailXml {
            get {
                return this.customDetailXmlField;
            }
            set {
                this.customDetailXmlField = value;
                this.RaisePropertyChanged("CustomDetailXml");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public FaultMessageList[] FaultMessageListArray {
            get {
                return this.faultMessageListArrayField;
            }
            set {
                this.faultMessageListArrayField = value;
                this.RaisePropertyChanged("FaultMessageListArray");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=2)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public InfologMessage[] InfologMessageList {
            get {
                return this.infologMessageListField;
            }
            set {
                this.infologMessageListField = value;
                this.RaisePropertyChanged("InfologMessageList");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
    public partial class FaultMessageList : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string documentField;
        
        private string documentOperationField;
        
        private FaultMessage[] faultMessageArrayField;
        
        private string fieldField;
        
        private string serviceField;
        
        private string serviceOperationField;
        
        private string serviceOperationParameterField;
        
        private string xPathField;
        
        private string xmlLineField;
        
        private string xmlPositionField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Document {
            get {
                return this.documentField;
            }
            set {
                this.documentField = value;
                this.RaisePropertyChanged("Document");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string DocumentOperation {
            get {
                return this.documentOperationField;
            }
            set {
                this.documentOperationField = value;
                this.RaisePropertyChanged("DocumentOperation");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=2)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public FaultMessage[] FaultMessageArray {
            get {
                return this.faultMessageArrayField;
            }
            set {
                this.faultMessageArrayField = value;
                this.RaisePropertyChanged("FaultMessageArray");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Field {
            get {
                return this.fieldField;
            }
            set {
                this.fieldField = value;
                this.RaisePropertyChanged("Field");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string Service {
            get {
                return this.serviceField;
            }
            set {
                this.serviceField = value;
                this.RaisePropertyChanged("Service");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string ServiceOperation {
            get {
                return this.serviceOperationField;
            }
            set {
                this.serviceOperationField = value;
                this.RaisePropertyChanged("ServiceOperation");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string ServiceOperationParameter {
            get {
                return this.serviceOperationParameterField;
            }
            set {
                this.serviceOperationParameterField = value;
                this.RaisePropertyChanged("ServiceOperationParameter");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string XPath {
            get {
                return this.xPathField;
            }
            set {
                this.xPathField = value;
                this.RaisePropertyChanged("XPath");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string XmlLine {
            get {
                return this.xmlLineField;
            }
            set {
                this.xmlLineField = value;
                this.RaisePropertyChanged("XmlLine");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string XmlPosition {
            get {
                return this.xmlPositionField;
            }
            set {
                this.xmlPositionField = value;
                this.RaisePropertyChanged("XmlPosition");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
    public partial class FaultMessage : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string codeField;
        
        private string messageField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
                this.RaisePropertyChanged("Code");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
                this.RaisePropertyChanged("Message");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
    public partial class InfologMessage : object, System.ComponentModel.INotifyPropertyChanged {
        
        private InfologMessageType infologMessageTypeField;
        
        private string messageField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public InfologMessageType InfologMessageType {
            get {
                return this.infologMessageTypeField;
            }
            set {
                this.infologMessageTypeField = value;
                this.RaisePropertyChanged("InfologMessageType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
                this.RaisePropertyChanged("Message");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
    public enum InfologMessageType {
        
        /// <remarks/>
        Info,
        
        /// <remarks/>
        Warning,
        
        /// <remarks/>
        Error,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration")]
    public partial class AxdExp_Configuration : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.Nullable<AxdEnum_boolean> clearNilFieldsOnUpdateField;
        
        private bool clearNilFieldsOnUpdateFieldSpecified;
        
        private System.Nullable<AxdEnum_XMLDocPurpose> docPurposeField;
        
        private bool docPurposeFieldSpecified;
        
        private string senderIdField;
        
        private AxdEntity_Exp_ConfigurationTable[] exp_ConfigurationTableField;
        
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
        [System.Xml.Serialization.XmlElementAttribute("Exp_ConfigurationTable", Order=3)]
        public AxdEntity_Exp_ConfigurationTable[] Exp_ConfigurationTable {
            get {
                return this.exp_ConfigurationTableField;
            }
            set {
                this.exp_ConfigurationTableField = value;
                this.RaisePropertyChanged("Exp_ConfigurationTable");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration")]
    public partial class AxdEntity_Exp_ConfigurationTable : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string _DocumentHashField;
        
        private string configIdField;
        
        private string configTypeField;
        
        private string configXmlField;
        
        private System.Nullable<long> recIdField;
        
        private bool recIdFieldSpecified;
        
        private string classField;
        
        private AxdEnum_AxdEntityAction actionField;
        
        private bool actionFieldSpecified;
        
        public AxdEntity_Exp_ConfigurationTable() {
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
        public string ConfigType {
            get {
                return this.configTypeField;
            }
            set {
                this.configTypeField = value;
                this.RaisePropertyChanged("ConfigType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string ConfigXml {
            get {
                return this.configXmlField;
            }
            set {
                this.configXmlField = value;
                this.RaisePropertyChanged("ConfigXml");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration")]
    public enum AxdEnum_boolean {
        
        /// <remarks/>
        @false,
        
        /// <remarks/>
        @true,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration")]
    public enum AxdEnum_XMLDocPurpose {
        
        /// <remarks/>
        Original,
        
        /// <remarks/>
        Duplicate,
        
        /// <remarks/>
        Proforma,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_Configuration")]
    public enum AxdEnum_AxdEntityAction {
        
        /// <remarks/>
        create,
        
        /// <remarks/>
        update,
        
        /// <remarks/>
        replace,
        
        /// <remarks/>
        delete,
    }
}
