#pragma warning disable 1591

namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceFindResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public class SalesSalesQuotationServiceFindResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesQuotation", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesQuotation")]
        public AxdSalesQuotation SalesQuotation;
        
        public SalesSalesQuotationServiceFindResponse() {
        }
        
        public SalesSalesQuotationServiceFindResponse(AxdSalesQuotation SalesQuotation) {
            this.SalesQuotation = SalesQuotation;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesSalesQuotationServiceReadResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public class SalesSalesQuotationServiceReadResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesQuotation", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesQuotation")]
        public AxdSalesQuotation SalesQuotation;
        
        public SalesSalesQuotationServiceReadResponse() {
        }
        
        public SalesSalesQuotationServiceReadResponse(AxdSalesQuotation SalesQuotation) {
            this.SalesQuotation = SalesQuotation;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class SalesSalesQuotationServiceClient : System.ServiceModel.ClientBase<SalesSalesQuotationService>, SalesSalesQuotationService {
        
        public SalesSalesQuotationServiceClient() {
        }
        
        public SalesSalesQuotationServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SalesSalesQuotationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SalesSalesQuotationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SalesSalesQuotationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SalesSalesQuotationServiceGetChangedKeysResponse SalesSalesQuotationService.getChangedKeys(SalesSalesQuotationServiceGetChangedKeysRequest request) {
            return base.Channel.getChangedKeys(request);
        }
        
        public EntityKeyPage getChangedKeys(CallContext CallContext, DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            SalesSalesQuotationServiceGetChangedKeysRequest inValue = new SalesSalesQuotationServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            SalesSalesQuotationServiceGetChangedKeysResponse retVal = ((SalesSalesQuotationService)(this)).getChangedKeys(inValue);
            return retVal.EntityKeyPage;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceGetChangedKeysResponse> SalesSalesQuotationService.getChangedKeysAsync(SalesSalesQuotationServiceGetChangedKeysRequest request) {
            return base.Channel.getChangedKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<SalesSalesQuotationServiceGetChangedKeysResponse> getChangedKeysAsync(CallContext CallContext, DocumentPaging DocumentPaging, System.DateTime _changedDateTime) {
            SalesSalesQuotationServiceGetChangedKeysRequest inValue = new SalesSalesQuotationServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            return ((SalesSalesQuotationService)(this)).getChangedKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SalesSalesQuotationServiceGetKeysResponse SalesSalesQuotationService.getKeys(SalesSalesQuotationServiceGetKeysRequest request) {
            return base.Channel.getKeys(request);
        }
        
        public EntityKeyPage getKeys(CallContext CallContext, DocumentPaging DocumentPaging) {
            SalesSalesQuotationServiceGetKeysRequest inValue = new SalesSalesQuotationServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            SalesSalesQuotationServiceGetKeysResponse retVal = ((SalesSalesQuotationService)(this)).getKeys(inValue);
            return retVal.EntityKeyPage;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceGetKeysResponse> SalesSalesQuotationService.getKeysAsync(SalesSalesQuotationServiceGetKeysRequest request) {
            return base.Channel.getKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<SalesSalesQuotationServiceGetKeysResponse> getKeysAsync(CallContext CallContext, DocumentPaging DocumentPaging) {
            SalesSalesQuotationServiceGetKeysRequest inValue = new SalesSalesQuotationServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            return ((SalesSalesQuotationService)(this)).getKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SalesSalesQuotationServiceFindResponse SalesSalesQuotationService.find(SalesSalesQuotationServiceFindRequest request) {
            return base.Channel.find(request);
        }
        
        public AxdSalesQuotation find(CallContext CallContext, QueryCriteria QueryCriteria) {
            SalesSalesQuotationServiceFindRequest inValue = new SalesSalesQuotationServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            SalesSalesQuotationServiceFindResponse retVal = ((SalesSalesQuotationService)(this)).find(inValue);
            return retVal.SalesQuotation;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceFindResponse> SalesSalesQuotationService.findAsync(SalesSalesQuotationServiceFindRequest request) {
            return base.Channel.findAsync(request);
        }
        
        public System.Threading.Tasks.Task<SalesSalesQuotationServiceFindResponse> findAsync(CallContext CallContext, QueryCriteria QueryCriteria) {
            SalesSalesQuotationServiceFindRequest inValue = new SalesSalesQuotationServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((SalesSalesQuotationService)(this)).findAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SalesSalesQuotationServiceCreateResponse SalesSalesQuotationService.create(SalesSalesQuotationServiceCreateRequest request) {
            return base.Channel.create(request);
        }
        
        public EntityKey[] create(CallContext CallContext, AxdSalesQuotation SalesQuotation) {
            SalesSalesQuotationServiceCreateRequest inValue = new SalesSalesQuotationServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.SalesQuotation = SalesQuotation;
            SalesSalesQuotationServiceCreateResponse retVal = ((SalesSalesQuotationService)(this)).create(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceCreateResponse> SalesSalesQuotationService.createAsync(SalesSalesQuotationServiceCreateRequest request) {
            return base.Channel.createAsync(request);
        }
        
        public System.Threading.Tasks.Task<SalesSalesQuotationServiceCreateResponse> createAsync(CallContext CallContext, AxdSalesQuotation SalesQuotation) {
            SalesSalesQuotationServiceCreateRequest inValue = new SalesSalesQuotationServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.SalesQuotation = SalesQuotation;
            return ((SalesSalesQuotationService)(this)).createAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SalesSalesQuotationServiceReadResponse SalesSalesQuotationService.read(SalesSalesQuotationServiceReadRequest request) {
            return base.Channel.read(request);
        }
        
        public AxdSalesQuotation read(CallContext CallContext, EntityKey[] EntityKeyList) {
            SalesSalesQuotationServiceReadRequest inValue = new SalesSalesQuotationServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            SalesSalesQuotationServiceReadResponse retVal = ((SalesSalesQuotationService)(this)).read(inValue);
            return retVal.SalesQuotation;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceReadResponse> SalesSalesQuotationService.readAsync(SalesSalesQuotationServiceReadRequest request) {
            return base.Channel.readAsync(request);
        }
        
        public System.Threading.Tasks.Task<SalesSalesQuotationServiceReadResponse> readAsync(CallContext CallContext, EntityKey[] EntityKeyList) {
            SalesSalesQuotationServiceReadRequest inValue = new SalesSalesQuotationServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            return ((SalesSalesQuotationService)(this)).readAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SalesSalesQuotationServiceUpdateResponse SalesSalesQuotationService.update(SalesSalesQuotationServiceUpdateRequest request) {
            return base.Channel.update(request);
        }
        
        public void update(CallContext CallContext, EntityKey[] EntityKeyList, AxdSalesQuotation SalesQuotation) {
            SalesSalesQuotationServiceUpdateRequest inValue = new SalesSalesQuotationServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.SalesQuotation = SalesQuotation;
            SalesSalesQuotationServiceUpdateResponse retVal = ((SalesSalesQuotationService)(this)).update(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceUpdateResponse> SalesSalesQuotationService.updateAsync(SalesSalesQuotationServiceUpdateRequest request) {
            return base.Channel.updateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SalesSalesQuotationServiceUpdateResponse> updateAsync(CallContext CallContext, EntityKey[] EntityKeyList, AxdSalesQuotation SalesQuotation) {
            SalesSalesQuotationServiceUpdateRequest inValue = new SalesSalesQuotationServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.SalesQuotation = SalesQuotation;
            return ((SalesSalesQuotationService)(this)).updateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SalesSalesQuotationServiceDeleteResponse SalesSalesQuotationService.delete(SalesSalesQuotationServiceDeleteRequest request) {
            return base.Channel.delete(request);
        }
        
        public void delete(CallContext CallContext, EntityKey[] EntityKeyList) {
            SalesSalesQuotationServiceDeleteRequest inValue = new SalesSalesQuotationServiceDeleteRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            SalesSalesQuotationServiceDeleteResponse retVal = ((SalesSalesQuotationService)(this)).delete(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceDeleteResponse> SalesSalesQuotationService.deleteAsync(SalesSalesQuotationServiceDeleteRequest request) {
            return base.Channel.deleteAsync(request);
        }
        
        public System.Threading.Tasks.Task<SalesSalesQuotationServiceDeleteResponse> deleteAsync(CallContext CallContext, EntityKey[] EntityKeyList) {
            SalesSalesQuotationServiceDeleteRequest inValue = new SalesSalesQuotationServiceDeleteRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            return ((SalesSalesQuotationService)(this)).deleteAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SalesSalesQuotationServiceFindKeysResponse SalesSalesQuotationService.findKeys(SalesSalesQuotationServiceFindKeysRequest request) {
            return base.Channel.findKeys(request);
        }
        
        public EntityKey[] findKeys(CallContext CallContext, QueryCriteria QueryCriteria) {
            SalesSalesQuotationServiceFindKeysRequest inValue = new SalesSalesQuotationServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            SalesSalesQuotationServiceFindKeysResponse retVal = ((SalesSalesQuotationService)(this)).findKeys(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SalesSalesQuotationServiceFindKeysResponse> SalesSalesQuotationService.findKeysAsync(SalesSalesQuotationServiceFindKeysRequest request) {
            return base.Channel.findKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<SalesSalesQuotationServiceFindKeysResponse> findKeysAsync(CallContext CallContext, QueryCriteria QueryCriteria) {
            SalesSalesQuotationServiceFindKeysRequest inValue = new SalesSalesQuotationServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((SalesSalesQuotationService)(this)).findKeysAsync(inValue);
        }
    }
}

#pragma warning restore 1591
