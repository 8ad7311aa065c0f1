namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class RoutesServiceClient : System.ServiceModel.ClientBase<RoutesService>, RoutesService {
        
        public RoutesServiceClient() {
        }
        
        public RoutesServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public RoutesServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RoutesServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RoutesServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RoutesServiceFindKeysResponse RoutesService.findKeys(RoutesServiceFindKeysRequest request) {
            return base.Channel.findKeys(request);
        }
        
        public EntityKey[] findKeys(CallContext CallContext, QueryCriteria QueryCriteria) {
            RoutesServiceFindKeysRequest inValue = new RoutesServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            RoutesServiceFindKeysResponse retVal = ((RoutesService)(this)).findKeys(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RoutesServiceFindKeysResponse> RoutesService.findKeysAsync(RoutesServiceFindKeysRequest request) {
            return base.Channel.findKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<RoutesServiceFindKeysResponse> findKeysAsync(CallContext CallContext, QueryCriteria QueryCriteria) {
            RoutesServiceFindKeysRequest inValue = new RoutesServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((RoutesService)(this)).findKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RoutesServiceCreateResponse RoutesService.create(RoutesServiceCreateRequest request) {
            return base.Channel.create(request);
        }
        
        public EntityKey[] create(CallContext CallContext, AxdRoutes Routes) {
            RoutesServiceCreateRequest inValue = new RoutesServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.Routes = Routes;
            RoutesServiceCreateResponse retVal = ((RoutesService)(this)).create(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RoutesServiceCreateResponse> RoutesService.createAsync(RoutesServiceCreateRequest request) {
            return base.Channel.createAsync(request);
        }
        
        public System.Threading.Tasks.Task<RoutesServiceCreateResponse> createAsync(CallContext CallContext, AxdRoutes Routes) {
            RoutesServiceCreateRequest inValue = new RoutesServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.Routes = Routes;
            return ((RoutesService)(this)).createAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RoutesServiceFindResponse RoutesService.find(RoutesServiceFindRequest request) {
            return base.Channel.find(request);
        }
        
        public AxdRoutes find(CallContext CallContext, QueryCriteria QueryCriteria) {
            RoutesServiceFindRequest inValue = new RoutesServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            RoutesServiceFindResponse retVal = ((RoutesService)(this)).find(inValue);
            return retVal.Routes;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RoutesServiceFindResponse> RoutesService.findAsync(RoutesServiceFindRequest request) {
            return base.Channel.findAsync(request);
        }
        
        public System.Threading.Tasks.Task<RoutesServiceFindResponse> findAsync(CallContext CallContext, QueryCriteria QueryCriteria) {
            RoutesServiceFindRequest inValue = new RoutesServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((RoutesService)(this)).findAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RoutesServiceUpdateResponse RoutesService.update(RoutesServiceUpdateRequest request) {
            return base.Channel.update(request);
        }
        
        public void update(CallContext CallContext, EntityKey[] EntityKeyList, AxdRoutes Routes) {
            RoutesServiceUpdateRequest inValue = new RoutesServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.Routes = Routes;
            RoutesServiceUpdateResponse retVal = ((RoutesService)(this)).update(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RoutesServiceUpdateResponse> RoutesService.updateAsync(RoutesServiceUpdateRequest request) {
            return base.Channel.updateAsync(request);
        }
        
        public System.Threading.Tasks.Task<RoutesServiceUpdateResponse> updateAsync(CallContext CallContext, EntityKey[] EntityKeyList, AxdRoutes Routes) {
            RoutesServiceUpdateRequest inValue = new RoutesServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.Routes = Routes;
            return ((RoutesService)(this)).updateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RoutesServiceGetChangedKeysResponse RoutesService.getChangedKeys(RoutesServiceGetChangedKeysRequest request) {
            return base.Channel.getChangedKeys(request);
        }
        
        public EntityKeyPage getChangedKeys(CallContext CallContext, DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            RoutesServiceGetChangedKeysRequest inValue = new RoutesServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            RoutesServiceGetChangedKeysResponse retVal = ((RoutesService)(this)).getChangedKeys(inValue);
            return retVal.EntityKeyPage;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RoutesServiceGetChangedKeysResponse> RoutesService.getChangedKeysAsync(RoutesServiceGetChangedKeysRequest request) {
            return base.Channel.getChangedKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<RoutesServiceGetChangedKeysResponse> getChangedKeysAsync(CallContext CallContext, DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            RoutesServiceGetChangedKeysRequest inValue = new RoutesServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            return ((RoutesService)(this)).getChangedKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RoutesServiceGetKeysResponse RoutesService.getKeys(RoutesServiceGetKeysRequest request) {
            return base.Channel.getKeys(request);
        }
        
        public EntityKeyPage getKeys(CallContext CallContext, DocumentPaging DocumentPaging) {
            RoutesServiceGetKeysRequest inValue = new RoutesServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            RoutesServiceGetKeysResponse retVal = ((RoutesService)(this)).getKeys(inValue);
            return retVal.EntityKeyPage;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RoutesServiceGetKeysResponse> RoutesService.getKeysAsync(RoutesServiceGetKeysRequest request) {
            return base.Channel.getKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<RoutesServiceGetKeysResponse> getKeysAsync(CallContext CallContext, DocumentPaging DocumentPaging) {
            RoutesServiceGetKeysRequest inValue = new RoutesServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            return ((RoutesService)(this)).getKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RoutesServiceReadResponse RoutesService.read(RoutesServiceReadRequest request) {
            return base.Channel.read(request);
        }
        
        public AxdRoutes read(CallContext CallContext, EntityKey[] EntityKeyList) {
            RoutesServiceReadRequest inValue = new RoutesServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            RoutesServiceReadResponse retVal = ((RoutesService)(this)).read(inValue);
            return retVal.Routes;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RoutesServiceReadResponse> RoutesService.readAsync(RoutesServiceReadRequest request) {
            return base.Channel.readAsync(request);
        }
        
        public System.Threading.Tasks.Task<RoutesServiceReadResponse> readAsync(CallContext CallContext, EntityKey[] EntityKeyList) {
            RoutesServiceReadRequest inValue = new RoutesServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            return ((RoutesService)(this)).readAsync(inValue);
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceGetChangedKeysRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceGetChangedKeysRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/DocumentPaging")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public System.DateTime _changedDateTime;
        
        public EcoResProductMasterDimValueServiceGetChangedKeysRequest() {
        }
        
        public EcoResProductMasterDimValueServiceGetChangedKeysRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            this.CallContext = CallContext;
            this.DocumentPaging = DocumentPaging;
            this._changedDateTime = _changedDateTime;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EcoResProductMasterDimValueServiceGetChangedKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class EcoResProductMasterDimValueServiceGetChangedKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;
        
        public EcoResProductMasterDimValueServiceGetChangedKeysResponse() {
        }
        
        public EcoResProductMasterDimValueServiceGetChangedKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage) {
            this.EntityKeyPage = EntityKeyPage;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProductMasterDimV" +
        "alue")]
    public partial class AxdEntity_MasterDim_EcoResProductMasterStyle : AxdEntity_MasterDim_EcoResProductMasterDimensionValue {
        
        private string styleField;
        
        private string styleProductMasterField;
        
        private AxdEntity_EcoResStyle[] ecoResStyleField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Style {
            get {
                return this.styleField;
            }
            set {
                this.styleField = value;
                this.RaisePropertyChanged("Style");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string StyleProductMaster {
            get {
                return this.styleProductMasterField;
            }
            set {
                this.styleProductMasterField = value;
                this.RaisePropertyChanged("StyleProductMaster");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("EcoResStyle", Order=2)]
        public AxdEntity_EcoResStyle[] EcoResStyle {
            get {
                return this.ecoResStyleField;
            }
            set {
                this.ecoResStyleField = value;
                this.RaisePropertyChanged("EcoResStyle");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProductMasterDimV" +
        "alue")]
    public partial class AxdEntity_MasterDim_EcoResProductMasterSize : AxdEntity_MasterDim_EcoResProductMasterDimensionValue {
        
        private string sizeField;
        
        private string sizeProductMasterField;
        
        private AxdEntity_EcoResSize[] ecoResSizeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
                this.RaisePropertyChanged("Size");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string SizeProductMaster {
            get {
                return this.sizeProductMasterField;
            }
            set {
                this.sizeProductMasterField = value;
                this.RaisePropertyChanged("SizeProductMaster");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("EcoResSize", Order=2)]
        public AxdEntity_EcoResSize[] EcoResSize {
            get {
                return this.ecoResSizeField;
            }
            set {
                this.ecoResSizeField = value;
                this.RaisePropertyChanged("EcoResSize");
            }
        }
    }
}
