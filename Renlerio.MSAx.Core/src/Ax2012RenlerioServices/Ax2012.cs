namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "EcoResProductServiceGetKeysResponse", WrapperNamespace = "http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped = true)]
    public class EcoResProductServiceGetKeysResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order = 0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public EntityKeyPage EntityKeyPage;

        public EcoResProductServiceGetKeysResponse() {
        }

        public EcoResProductServiceGetKeysResponse(EntityKeyPage EntityKeyPage) {
            this.EntityKeyPage = EntityKeyPage;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "EcoResProductServiceReadResponse", WrapperNamespace = "http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped = true)]
    public class EcoResProductServiceReadResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProduct", Order = 0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProduct")]
        public AxdEcoResProduct EcoResProduct;

        public EcoResProductServiceReadResponse() {
        }

        public EcoResProductServiceReadResponse(AxdEcoResProduct EcoResProduct) {
            this.EcoResProduct = EcoResProduct;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "EcoResProductServiceFindResponse", WrapperNamespace = "http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped = true)]
    public class EcoResProductServiceFindResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProduct", Order = 0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://schemas.microsoft.com/dynamics/2008/01/documents/EcoResProduct")]
        public AxdEcoResProduct EcoResProduct;

        public EcoResProductServiceFindResponse() {
        }

        public EcoResProductServiceFindResponse(AxdEcoResProduct EcoResProduct) {
            this.EcoResProduct = EcoResProduct;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class EcoResProductServiceClient : System.ServiceModel.ClientBase<EcoResProductService>, EcoResProductService {
        
        public EcoResProductServiceClient() {
        }

        public EcoResProductServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public EcoResProductServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public EcoResProductServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public EcoResProductServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        /// <summary>
        /// Invokes the findKeys service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductServiceFindKeysResponse EcoResProductService.findKeys(EcoResProductServiceFindKeysRequest request) {
            return base.Channel.findKeys(request);
        }

        /// <summary>
        /// Invokes the findKeys service operation.
        /// </summary>
        public EntityKey[] findKeys(CallContext CallContext, QueryCriteria QueryCriteria) {
            EcoResProductServiceFindKeysRequest inValue = new EcoResProductServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            EcoResProductServiceFindKeysResponse retVal = ((EcoResProductService)(this)).findKeys(inValue);
            return retVal.EntityKeyList;
        }

        /// <summary>
        /// Invokes the findKeys service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductServiceFindKeysResponse> EcoResProductService.findKeysAsync(EcoResProductServiceFindKeysRequest request) {
            return base.Channel.findKeysAsync(request);
        }

        /// <summary>
        /// Invokes the findKeys service operation.
        /// </summary>
        public System.Threading.Tasks.Task<EcoResProductServiceFindKeysResponse> findKeysAsync(CallContext CallContext, QueryCriteria QueryCriteria) {
            EcoResProductServiceFindKeysRequest inValue = new EcoResProductServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((EcoResProductService)(this)).findKeysAsync(inValue);
        }

        /// <summary>
        /// Invokes the update service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductServiceUpdateResponse EcoResProductService.update(EcoResProductServiceUpdateRequest request) {
            return base.Channel.update(request);
        }

        /// <summary>
        /// Invokes the update service operation.
        /// </summary>
        public void update(CallContext CallContext, EntityKey[] EntityKeyList, AxdEcoResProduct EcoResProduct) {
            EcoResProductServiceUpdateRequest inValue = new EcoResProductServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.EcoResProduct = EcoResProduct;
            EcoResProductServiceUpdateResponse retVal = ((EcoResProductService)(this)).update(inValue);
        }

        /// <summary>
        /// Invokes the update service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductServiceUpdateResponse> EcoResProductService.updateAsync(EcoResProductServiceUpdateRequest request) {
            return base.Channel.updateAsync(request);
        }

        /// <summary>
        /// Invokes the update service operation.
        /// </summary>
        public System.Threading.Tasks.Task<EcoResProductServiceUpdateResponse> updateAsync(CallContext CallContext, EntityKey[] EntityKeyList, AxdEcoResProduct EcoResProduct) {
            EcoResProductServiceUpdateRequest inValue = new EcoResProductServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.EcoResProduct = EcoResProduct;
            return ((EcoResProductService)(this)).updateAsync(inValue);
        }

        /// <summary>
        /// Invokes the getChangedKeys service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductServiceGetChangedKeysResponse EcoResProductService.getChangedKeys(EcoResProductServiceGetChangedKeysRequest request) {
            return base.Channel.getChangedKeys(request);
        }

        /// <summary>
        /// Invokes the getChangedKeys service operation.
        /// </summary>
        public EntityKeyPage getChangedKeys(CallContext CallContext, DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            EcoResProductServiceGetChangedKeysRequest inValue = new EcoResProductServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            EcoResProductServiceGetChangedKeysResponse retVal = ((EcoResProductService)(this)).getChangedKeys(inValue);
            return retVal.EntityKeyPage;
        }

        /// <summary>
        /// Invokes the getChangedKeys service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductServiceGetChangedKeysResponse> EcoResProductService.getChangedKeysAsync(EcoResProductServiceGetChangedKeysRequest request) {
            return base.Channel.getChangedKeysAsync(request);
        }

        /// <summary>
        /// Invokes the getChangedKeys service operation.
        /// </summary>
        public System.Threading.Tasks.Task<EcoResProductServiceGetChangedKeysResponse> getChangedKeysAsync(CallContext CallContext, DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            EcoResProductServiceGetChangedKeysRequest inValue = new EcoResProductServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            return ((EcoResProductService)(this)).getChangedKeysAsync(inValue);
        }

        /// <summary>
        /// Invokes the getKeys service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductServiceGetKeysResponse EcoResProductService.getKeys(EcoResProductServiceGetKeysRequest request) {
            return base.Channel.getKeys(request);
        }

        /// <summary>
        /// Invokes the getKeys service operation.
        /// </summary>
        public EntityKeyPage getKeys(CallContext CallContext, DocumentPaging DocumentPaging) {
            EcoResProductServiceGetKeysRequest inValue = new EcoResProductServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            EcoResProductServiceGetKeysResponse retVal = ((EcoResProductService)(this)).getKeys(inValue);
            return retVal.EntityKeyPage;
        }

        /// <summary>
        /// Invokes the getKeys service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductServiceGetKeysResponse> EcoResProductService.getKeysAsync(EcoResProductServiceGetKeysRequest request) {
            return base.Channel.getKeysAsync(request);
        }

        /// <summary>
        /// Invokes the getKeys service operation.
        /// </summary>
        public System.Threading.Tasks.Task<EcoResProductServiceGetKeysResponse> getKeysAsync(CallContext CallContext, DocumentPaging DocumentPaging) {
            EcoResProductServiceGetKeysRequest inValue = new EcoResProductServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            return ((EcoResProductService)(this)).getKeysAsync(inValue);
        }

        /// <summary>
        /// Invokes the read service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductServiceReadResponse EcoResProductService.read(EcoResProductServiceReadRequest request) {
            return base.Channel.read(request);
        }

        /// <summary>
        /// Invokes the read service operation.
        /// </summary>
        public AxdEcoResProduct read(CallContext CallContext, EntityKey[] EntityKeyList) {
            EcoResProductServiceReadRequest inValue = new EcoResProductServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            EcoResProductServiceReadResponse retVal = ((EcoResProductService)(this)).read(inValue);
            return retVal.EcoResProduct;
        }

        /// <summary>
        /// Invokes the read service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductServiceReadResponse> EcoResProductService.readAsync(EcoResProductServiceReadRequest request) {
            return base.Channel.readAsync(request);
        }

        /// <summary>
        /// Invokes the read service operation.
        /// </summary>
        public System.Threading.Tasks.Task<EcoResProductServiceReadResponse> readAsync(CallContext CallContext, EntityKey[] EntityKeyList) {
            EcoResProductServiceReadRequest inValue = new EcoResProductServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            return ((EcoResProductService)(this)).readAsync(inValue);
        }

        /// <summary>
        /// Invokes the create service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductServiceCreateResponse EcoResProductService.create(EcoResProductServiceCreateRequest request) {
            return base.Channel.create(request);
        }

        /// <summary>
        /// Invokes the create service operation.
        /// </summary>
        public EntityKey[] create(CallContext CallContext, AxdEcoResProduct EcoResProduct) {
            EcoResProductServiceCreateRequest inValue = new EcoResProductServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.EcoResProduct = EcoResProduct;
            EcoResProductServiceCreateResponse retVal = ((EcoResProductService)(this)).create(inValue);
            return retVal.EntityKeyList;
        }

        /// <summary>
        /// Invokes the create service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductServiceCreateResponse> EcoResProductService.createAsync(EcoResProductServiceCreateRequest request) {
            return base.Channel.createAsync(request);
        }

        /// <summary>
        /// Invokes the create service operation.
        /// </summary>
        public System.Threading.Tasks.Task<EcoResProductServiceCreateResponse> createAsync(CallContext CallContext, AxdEcoResProduct EcoResProduct) {
            EcoResProductServiceCreateRequest inValue = new EcoResProductServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.EcoResProduct = EcoResProduct;
            return ((EcoResProductService)(this)).createAsync(inValue);
        }

        /// <summary>
        /// Invokes the find service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductServiceFindResponse EcoResProductService.find(EcoResProductServiceFindRequest request) {
            return base.Channel.find(request);
        }

        /// <summary>
        /// Invokes the find service operation.
        /// </summary>
        public AxdEcoResProduct find(CallContext CallContext, QueryCriteria QueryCriteria) {
            EcoResProductServiceFindRequest inValue = new EcoResProductServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            EcoResProductServiceFindResponse retVal = ((EcoResProductService)(this)).find(inValue);
            return retVal.EcoResProduct;
        }

        /// <summary>
        /// Invokes the find service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductServiceFindResponse> EcoResProductService.findAsync(EcoResProductServiceFindRequest request) {
            return base.Channel.findAsync(request);
        }

        /// <summary>
        /// Invokes the find service operation.
        /// </summary>
        public System.Threading.Tasks.Task<EcoResProductServiceFindResponse> findAsync(CallContext CallContext, QueryCriteria QueryCriteria) {
            EcoResProductServiceFindRequest inValue = new EcoResProductServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((EcoResProductService)(this)).findAsync(inValue);
        }
    }
}
