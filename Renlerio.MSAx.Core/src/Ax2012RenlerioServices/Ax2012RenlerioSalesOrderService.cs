namespace Renlerio.MSAx.Core.Ax2012RenlerioServices
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceGetChangedKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public class SalesOrderServiceGetChangedKeysResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;
        
        public SalesOrderServiceGetChangedKeysResponse()
        {
        }
        
        public SalesOrderServiceGetChangedKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage)
        {
            this.EntityKeyPage = EntityKeyPage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SalesOrderServiceGetKeysResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public class SalesOrderServiceGetKeysResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;
        
        public SalesOrderServiceGetKeysResponse()
        {
        }
        
        public SalesOrderServiceGetKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage)
        {
            this.EntityKeyPage = EntityKeyPage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SalesOrderServiceClient : System.ServiceModel.ClientBase<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService>, Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService
    {
        
        public SalesOrderServiceClient()
        {
        }
        
        public SalesOrderServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public SalesOrderServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public SalesOrderServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public SalesOrderServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceUpdateResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.update(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceUpdateRequest request)
        {
            return base.Channel.update(request);
        }
        
        public void update(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder SalesOrder)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceUpdateRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.SalesOrder = SalesOrder;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceUpdateResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).update(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceUpdateResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.updateAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceUpdateRequest request)
        {
            return base.Channel.updateAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceUpdateResponse> updateAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder SalesOrder)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceUpdateRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.SalesOrder = SalesOrder;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).updateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.find(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindRequest request)
        {
            return base.Channel.find(request);
        }
        
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder find(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).find(inValue);
            return retVal.SalesOrder;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.findAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindRequest request)
        {
            return base.Channel.findAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindResponse> findAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).findAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetChangedKeysResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.getChangedKeys(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetChangedKeysRequest request)
        {
            return base.Channel.getChangedKeys(request);
        }
        
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage getChangedKeys(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging, System.DateTime _changedDateTime)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetChangedKeysRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetChangedKeysResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).getChangedKeys(inValue);
            return retVal.EntityKeyPage;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetChangedKeysResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.getChangedKeysAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetChangedKeysRequest request)
        {
            return base.Channel.getChangedKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetChangedKeysResponse> getChangedKeysAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging, System.DateTime _changedDateTime)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetChangedKeysRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).getChangedKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceDeleteResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.delete(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceDeleteRequest request)
        {
            return base.Channel.delete(request);
        }
        
        public void delete(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceDeleteRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceDeleteRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceDeleteResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).delete(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceDeleteResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.deleteAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceDeleteRequest request)
        {
            return base.Channel.deleteAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceDeleteResponse> deleteAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceDeleteRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceDeleteRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).deleteAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindKeysResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.findKeys(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindKeysRequest request)
        {
            return base.Channel.findKeys(request);
        }
        
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] findKeys(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindKeysRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindKeysResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).findKeys(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindKeysResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.findKeysAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindKeysRequest request)
        {
            return base.Channel.findKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindKeysResponse> findKeysAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindKeysRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).findKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetKeysResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.getKeys(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetKeysRequest request)
        {
            return base.Channel.getKeys(request);
        }
        
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage getKeys(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetKeysRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetKeysResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).getKeys(inValue);
            return retVal.EntityKeyPage;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetKeysResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.getKeysAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetKeysRequest request)
        {
            return base.Channel.getKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetKeysResponse> getKeysAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.DocumentPaging DocumentPaging)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetKeysRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).getKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceCreateResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.create(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceCreateRequest request)
        {
            return base.Channel.create(request);
        }
        
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] create(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder SalesOrder)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceCreateRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.SalesOrder = SalesOrder;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceCreateResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).create(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceCreateResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.createAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceCreateRequest request)
        {
            return base.Channel.createAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceCreateResponse> createAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder SalesOrder)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceCreateRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.SalesOrder = SalesOrder;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).createAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceReadResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.read(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceReadRequest request)
        {
            return base.Channel.read(request);
        }
        
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdSalesOrder read(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceReadRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceReadResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).read(inValue);
            return retVal.SalesOrder;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceReadResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService.readAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceReadRequest request)
        {
            return base.Channel.readAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceReadResponse> readAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceReadRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.SalesOrderService)(this)).readAsync(inValue);
        }
    }
}
