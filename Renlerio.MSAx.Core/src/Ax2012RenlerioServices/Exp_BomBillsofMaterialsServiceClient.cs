namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class Exp_BomBillsofMaterialsServiceClient : System.ServiceModel.ClientBase<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomBillsofMaterialsService>, Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_BomBillsofMaterialsService {
        
        public Exp_BomBillsofMaterialsServiceClient() {
        }
        
        public Exp_BomBillsofMaterialsServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Exp_BomBillsofMaterialsServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Exp_BomBillsofMaterialsServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Exp_BomBillsofMaterialsServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceCreateResponse Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.create(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceCreateRequest request) {
            return base.Channel.create(request);
        }
        
        public Ax2012RenlerioServices.EntityKey[] create(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.AxdExp_BillsOfMaterials Exp_BillsOfMaterials) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceCreateRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.Exp_BillsOfMaterials = Exp_BillsOfMaterials;
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceCreateResponse retVal = ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).create(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceCreateResponse> Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.createAsync(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceCreateRequest request) {
            return base.Channel.createAsync(request);
        }
        
        public System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceCreateResponse> createAsync(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.AxdExp_BillsOfMaterials Exp_BillsOfMaterials) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceCreateRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.Exp_BillsOfMaterials = Exp_BillsOfMaterials;
            return ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).createAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetChangedKeysResponse Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.getChangedKeys(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetChangedKeysRequest request) {
            return base.Channel.getChangedKeys(request);
        }
        
        public Ax2012RenlerioServices.EntityKeyPage getChangedKeys(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetChangedKeysRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetChangedKeysResponse retVal = ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).getChangedKeys(inValue);
            return retVal.EntityKeyPage;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetChangedKeysResponse> Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.getChangedKeysAsync(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetChangedKeysRequest request) {
            return base.Channel.getChangedKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetChangedKeysResponse> getChangedKeysAsync(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetChangedKeysRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            return ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).getChangedKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindResponse Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.find(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindRequest request) {
            return base.Channel.find(request);
        }
        
        public Ax2012RenlerioServices.AxdExp_BillsOfMaterials find(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindResponse retVal = ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).find(inValue);
            return retVal.Exp_BillsOfMaterials;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindResponse> Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.findAsync(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindRequest request) {
            return base.Channel.findAsync(request);
        }
        
        public System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindResponse> findAsync(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).findAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetKeysResponse Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.getKeys(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetKeysRequest request) {
            return base.Channel.getKeys(request);
        }
        
        public Ax2012RenlerioServices.EntityKeyPage getKeys(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.DocumentPaging DocumentPaging) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetKeysRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetKeysResponse retVal = ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).getKeys(inValue);
            return retVal.EntityKeyPage;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetKeysResponse> Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.getKeysAsync(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetKeysRequest request) {
            return base.Channel.getKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetKeysResponse> getKeysAsync(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.DocumentPaging DocumentPaging) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetKeysRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            return ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).getKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceDeleteResponse Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.delete(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceDeleteRequest request) {
            return base.Channel.delete(request);
        }
        
        public void delete(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceDeleteRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceDeleteRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceDeleteResponse retVal = ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).delete(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceDeleteResponse> Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.deleteAsync(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceDeleteRequest request) {
            return base.Channel.deleteAsync(request);
        }
        
        public System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceDeleteResponse> deleteAsync(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceDeleteRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceDeleteRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            return ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).deleteAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceActivateResponse Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.activate(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceActivateRequest request) {
            return base.Channel.activate(request);
        }
        
        public void activate(Ax2012RenlerioServices.CallContext CallContext, long _recId) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceActivateRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceActivateRequest();
            inValue.CallContext = CallContext;
            inValue._recId = _recId;
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceActivateResponse retVal = ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).activate(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceActivateResponse> Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.activateAsync(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceActivateRequest request) {
            return base.Channel.activateAsync(request);
        }
        
        public System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceActivateResponse> activateAsync(Ax2012RenlerioServices.CallContext CallContext, long _recId) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceActivateRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceActivateRequest();
            inValue.CallContext = CallContext;
            inValue._recId = _recId;
            return ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).activateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceReadResponse Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.read(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceReadRequest request) {
            return base.Channel.read(request);
        }
        
        public Ax2012RenlerioServices.AxdExp_BillsOfMaterials read(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceReadRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceReadResponse retVal = ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).read(inValue);
            return retVal.Exp_BillsOfMaterials;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceReadResponse> Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.readAsync(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceReadRequest request) {
            return base.Channel.readAsync(request);
        }
        
        public System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceReadResponse> readAsync(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.EntityKey[] EntityKeyList) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceReadRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            return ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).readAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindKeysResponse Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.findKeys(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindKeysRequest request) {
            return base.Channel.findKeys(request);
        }
        
        public Ax2012RenlerioServices.EntityKey[] findKeys(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindKeysRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindKeysResponse retVal = ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).findKeys(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindKeysResponse> Ax2012RenlerioServices.Exp_BomBillsofMaterialsService.findKeysAsync(Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindKeysRequest request) {
            return base.Channel.findKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindKeysResponse> findKeysAsync(Ax2012RenlerioServices.CallContext CallContext, Ax2012RenlerioServices.QueryCriteria QueryCriteria) {
            Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindKeysRequest inValue = new Ax2012RenlerioServices.Exp_BomBillsofMaterialsServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((Ax2012RenlerioServices.Exp_BomBillsofMaterialsService)(this)).findKeysAsync(inValue);
        }
    }
}
