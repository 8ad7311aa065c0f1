namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class EcoResProductMasterDimValueServiceClient : System.ServiceModel.ClientBase<EcoResProductMasterDimValueService>, EcoResProductMasterDimValueService {
        
        public EcoResProductMasterDimValueServiceClient() {
        }
        
        public EcoResProductMasterDimValueServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public EcoResProductMasterDimValueServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EcoResProductMasterDimValueServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EcoResProductMasterDimValueServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductMasterDimValueServiceGetChangedKeysResponse EcoResProductMasterDimValueService.getChangedKeys(EcoResProductMasterDimValueServiceGetChangedKeysRequest request) {
            return base.Channel.getChangedKeys(request);
        }
        
        public EntityKeyPage getChangedKeys(CallContext CallContext, DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            EcoResProductMasterDimValueServiceGetChangedKeysRequest inValue = new EcoResProductMasterDimValueServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            EcoResProductMasterDimValueServiceGetChangedKeysResponse retVal = ((EcoResProductMasterDimValueService)(this)).getChangedKeys(inValue);
            return retVal.EntityKeyPage;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceGetChangedKeysResponse> EcoResProductMasterDimValueService.getChangedKeysAsync(EcoResProductMasterDimValueServiceGetChangedKeysRequest request) {
            return base.Channel.getChangedKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceGetChangedKeysResponse> getChangedKeysAsync(CallContext CallContext, DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            EcoResProductMasterDimValueServiceGetChangedKeysRequest inValue = new EcoResProductMasterDimValueServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            return ((EcoResProductMasterDimValueService)(this)).getChangedKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductMasterDimValueServiceFindResponse EcoResProductMasterDimValueService.find(EcoResProductMasterDimValueServiceFindRequest request) {
            return base.Channel.find(request);
        }
        
        public AxdEcoResProductMasterDimValue find(CallContext CallContext, QueryCriteria QueryCriteria) {
            EcoResProductMasterDimValueServiceFindRequest inValue = new EcoResProductMasterDimValueServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            EcoResProductMasterDimValueServiceFindResponse retVal = ((EcoResProductMasterDimValueService)(this)).find(inValue);
            return retVal.EcoResProductMasterDimValue;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceFindResponse> EcoResProductMasterDimValueService.findAsync(EcoResProductMasterDimValueServiceFindRequest request) {
            return base.Channel.findAsync(request);
        }
        
        public System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceFindResponse> findAsync(CallContext CallContext, QueryCriteria QueryCriteria) {
            EcoResProductMasterDimValueServiceFindRequest inValue = new EcoResProductMasterDimValueServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((EcoResProductMasterDimValueService)(this)).findAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductMasterDimValueServiceUpdateResponse EcoResProductMasterDimValueService.update(EcoResProductMasterDimValueServiceUpdateRequest request) {
            return base.Channel.update(request);
        }
        
        public void update(CallContext CallContext, EntityKey[] EntityKeyList, AxdEcoResProductMasterDimValue EcoResProductMasterDimValue) {
            EcoResProductMasterDimValueServiceUpdateRequest inValue = new EcoResProductMasterDimValueServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.EcoResProductMasterDimValue = EcoResProductMasterDimValue;
            EcoResProductMasterDimValueServiceUpdateResponse retVal = ((EcoResProductMasterDimValueService)(this)).update(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceUpdateResponse> EcoResProductMasterDimValueService.updateAsync(EcoResProductMasterDimValueServiceUpdateRequest request) {
            return base.Channel.updateAsync(request);
        }
        
        public System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceUpdateResponse> updateAsync(CallContext CallContext, EntityKey[] EntityKeyList, AxdEcoResProductMasterDimValue EcoResProductMasterDimValue) {
            EcoResProductMasterDimValueServiceUpdateRequest inValue = new EcoResProductMasterDimValueServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.EcoResProductMasterDimValue = EcoResProductMasterDimValue;
            return ((EcoResProductMasterDimValueService)(this)).updateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductMasterDimValueServiceGetKeysResponse EcoResProductMasterDimValueService.getKeys(EcoResProductMasterDimValueServiceGetKeysRequest request) {
            return base.Channel.getKeys(request);
        }
        
        public EntityKeyPage getKeys(CallContext CallContext, DocumentPaging DocumentPaging) {
            EcoResProductMasterDimValueServiceGetKeysRequest inValue = new EcoResProductMasterDimValueServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            EcoResProductMasterDimValueServiceGetKeysResponse retVal = ((EcoResProductMasterDimValueService)(this)).getKeys(inValue);
            return retVal.EntityKeyPage;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceGetKeysResponse> EcoResProductMasterDimValueService.getKeysAsync(EcoResProductMasterDimValueServiceGetKeysRequest request) {
            return base.Channel.getKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceGetKeysResponse> getKeysAsync(CallContext CallContext, DocumentPaging DocumentPaging) {
            EcoResProductMasterDimValueServiceGetKeysRequest inValue = new EcoResProductMasterDimValueServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            return ((EcoResProductMasterDimValueService)(this)).getKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductMasterDimValueServiceReadResponse EcoResProductMasterDimValueService.read(EcoResProductMasterDimValueServiceReadRequest request) {
            return base.Channel.read(request);
        }
        
        public AxdEcoResProductMasterDimValue read(CallContext CallContext, EntityKey[] EntityKeyList) {
            EcoResProductMasterDimValueServiceReadRequest inValue = new EcoResProductMasterDimValueServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            EcoResProductMasterDimValueServiceReadResponse retVal = ((EcoResProductMasterDimValueService)(this)).read(inValue);
            return retVal.EcoResProductMasterDimValue;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceReadResponse> EcoResProductMasterDimValueService.readAsync(EcoResProductMasterDimValueServiceReadRequest request) {
            return base.Channel.readAsync(request);
        }
        
        public System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceReadResponse> readAsync(CallContext CallContext, EntityKey[] EntityKeyList) {
            EcoResProductMasterDimValueServiceReadRequest inValue = new EcoResProductMasterDimValueServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            return ((EcoResProductMasterDimValueService)(this)).readAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductMasterDimValueServiceFindKeysResponse EcoResProductMasterDimValueService.findKeys(EcoResProductMasterDimValueServiceFindKeysRequest request) {
            return base.Channel.findKeys(request);
        }
        
        public EntityKey[] findKeys(CallContext CallContext, QueryCriteria QueryCriteria) {
            EcoResProductMasterDimValueServiceFindKeysRequest inValue = new EcoResProductMasterDimValueServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            EcoResProductMasterDimValueServiceFindKeysResponse retVal = ((EcoResProductMasterDimValueService)(this)).findKeys(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceFindKeysResponse> EcoResProductMasterDimValueService.findKeysAsync(EcoResProductMasterDimValueServiceFindKeysRequest request) {
            return base.Channel.findKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceFindKeysResponse> findKeysAsync(CallContext CallContext, QueryCriteria QueryCriteria) {
            EcoResProductMasterDimValueServiceFindKeysRequest inValue = new EcoResProductMasterDimValueServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((EcoResProductMasterDimValueService)(this)).findKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EcoResProductMasterDimValueServiceCreateResponse EcoResProductMasterDimValueService.create(EcoResProductMasterDimValueServiceCreateRequest request) {
            return base.Channel.create(request);
        }
        
        public EntityKey[] create(CallContext CallContext, AxdEcoResProductMasterDimValue EcoResProductMasterDimValue) {
            EcoResProductMasterDimValueServiceCreateRequest inValue = new EcoResProductMasterDimValueServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.EcoResProductMasterDimValue = EcoResProductMasterDimValue;
            EcoResProductMasterDimValueServiceCreateResponse retVal = ((EcoResProductMasterDimValueService)(this)).create(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceCreateResponse> EcoResProductMasterDimValueService.createAsync(EcoResProductMasterDimValueServiceCreateRequest request) {
            return base.Channel.createAsync(request);
        }
        
        public System.Threading.Tasks.Task<EcoResProductMasterDimValueServiceCreateResponse> createAsync(CallContext CallContext, AxdEcoResProductMasterDimValue EcoResProductMasterDimValue) {
            EcoResProductMasterDimValueServiceCreateRequest inValue = new EcoResProductMasterDimValueServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.EcoResProductMasterDimValue = EcoResProductMasterDimValue;
            return ((EcoResProductMasterDimValueService)(this)).createAsync(inValue);
        }
    }
}
