using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Renlerio.MSAx.Core.Ax2012RenlerioServices
{
    /// <remarks/>
    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class InventDimCombinationServiceClient : System.ServiceModel.ClientBase<InventDimCombinationService>, InventDimCombinationService
    {

        /// <remarks/>
        public InventDimCombinationServiceClient()
        {
        }

        /// <remarks/>
        public InventDimCombinationServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }

        /// <remarks/>
        public InventDimCombinationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <remarks/>
        public InventDimCombinationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <remarks/>
        public InventDimCombinationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }

        /// <remarks/>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        InventDimCombinationServiceFindResponse InventDimCombinationService.find(InventDimCombinationServiceFindRequest request)
        {
            return base.Channel.find(request);
        }

        /// <remarks/>
        public AxdInventDimCombination find(CallContext CallContext, QueryCriteria QueryCriteria)
        {
            InventDimCombinationServiceFindRequest inValue = new InventDimCombinationServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            InventDimCombinationServiceFindResponse retVal = ((InventDimCombinationService)(this)).find(inValue);
            return retVal.InventDimCombination;
        }

        /// <remarks/>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        Task<InventDimCombinationServiceFindResponse> InventDimCombinationService.findAsync(InventDimCombinationServiceFindRequest request)
        {
            return base.Channel.findAsync(request);
        }

        /// <remarks/>
        public Task<InventDimCombinationServiceFindResponse> findAsync(CallContext CallContext, QueryCriteria QueryCriteria)
        {
            InventDimCombinationServiceFindRequest inValue = new InventDimCombinationServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((InventDimCombinationService)(this)).findAsync(inValue);
        }

        /// <remarks/>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        InventDimCombinationServiceGetChangedKeysResponse InventDimCombinationService.getChangedKeys(InventDimCombinationServiceGetChangedKeysRequest request)
        {
            return base.Channel.getChangedKeys(request);
        }

        /// <remarks/>
        public EntityKeyPage getChangedKeys(CallContext CallContext, DocumentPaging DocumentPaging, System.DateTime _changedDateTime)
        {
            InventDimCombinationServiceGetChangedKeysRequest inValue = new InventDimCombinationServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            InventDimCombinationServiceGetChangedKeysResponse retVal = ((InventDimCombinationService)(this)).getChangedKeys(inValue);
            return retVal.EntityKeyPage;
        }

        /// <remarks/>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        Task<InventDimCombinationServiceGetChangedKeysResponse> InventDimCombinationService.getChangedKeysAsync(InventDimCombinationServiceGetChangedKeysRequest request)
        {
            return base.Channel.getChangedKeysAsync(request);
        }

        /// <remarks/>
        public Task<InventDimCombinationServiceGetChangedKeysResponse> getChangedKeysAsync(CallContext CallContext, DocumentPaging DocumentPaging, System.DateTime _changedDateTime)
        {
            InventDimCombinationServiceGetChangedKeysRequest inValue = new InventDimCombinationServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            return ((InventDimCombinationService)(this)).getChangedKeysAsync(inValue);
        }

        /// <remarks/>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        InventDimCombinationServiceCreateResponse InventDimCombinationService.create(InventDimCombinationServiceCreateRequest request)
        {
            return base.Channel.create(request);
        }

        /// <remarks/>
        public EntityKey[] create(CallContext CallContext, AxdInventDimCombination InventDimCombination)
        {
            InventDimCombinationServiceCreateRequest inValue = new InventDimCombinationServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.InventDimCombination = InventDimCombination;
            InventDimCombinationServiceCreateResponse retVal = ((InventDimCombinationService)(this)).create(inValue);
            return retVal.EntityKeyList;
        }

        /// <remarks/>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        Task<InventDimCombinationServiceCreateResponse> InventDimCombinationService.createAsync(InventDimCombinationServiceCreateRequest request)
        {
            return base.Channel.createAsync(request);
        }

        /// <remarks/>
        public Task<InventDimCombinationServiceCreateResponse> createAsync(CallContext CallContext, AxdInventDimCombination InventDimCombination)
        {
            InventDimCombinationServiceCreateRequest inValue = new InventDimCombinationServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.InventDimCombination = InventDimCombination;
            return ((InventDimCombinationService)(this)).createAsync(inValue);
        }

        /// <remarks/>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        InventDimCombinationServiceGetKeysResponse InventDimCombinationService.getKeys(InventDimCombinationServiceGetKeysRequest request)
        {
            return base.Channel.getKeys(request);
        }

        /// <remarks/>
        public EntityKeyPage getKeys(CallContext CallContext, DocumentPaging DocumentPaging)
        {
            InventDimCombinationServiceGetKeysRequest inValue = new InventDimCombinationServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            InventDimCombinationServiceGetKeysResponse retVal = ((InventDimCombinationService)(this)).getKeys(inValue);
            return retVal.EntityKeyPage;
        }

        /// <remarks/>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        Task<InventDimCombinationServiceGetKeysResponse> InventDimCombinationService.getKeysAsync(InventDimCombinationServiceGetKeysRequest request)
        {
            return base.Channel.getKeysAsync(request);
        }

        /// <remarks/>
        public Task<InventDimCombinationServiceGetKeysResponse> getKeysAsync(CallContext CallContext, DocumentPaging DocumentPaging)
        {
            InventDimCombinationServiceGetKeysRequest inValue = new InventDimCombinationServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            return ((InventDimCombinationService)(this)).getKeysAsync(inValue);
        }

        /// <remarks/>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        InventDimCombinationServiceReadResponse InventDimCombinationService.read(InventDimCombinationServiceReadRequest request)
        {
            return base.Channel.read(request);
        }

        /// <remarks/>
        public AxdInventDimCombination read(CallContext CallContext, EntityKey[] EntityKeyList)
        {
            InventDimCombinationServiceReadRequest inValue = new InventDimCombinationServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            InventDimCombinationServiceReadResponse retVal = ((InventDimCombinationService)(this)).read(inValue);
            return retVal.InventDimCombination;
        }

        /// <remarks/>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        Task<InventDimCombinationServiceReadResponse> InventDimCombinationService.readAsync(InventDimCombinationServiceReadRequest request)
        {
            return base.Channel.readAsync(request);
        }

        /// <remarks/>
        public Task<InventDimCombinationServiceReadResponse> readAsync(CallContext CallContext, EntityKey[] EntityKeyList)
        {
            InventDimCombinationServiceReadRequest inValue = new InventDimCombinationServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            return ((InventDimCombinationService)(this)).readAsync(inValue);
        }

        /// <remarks/>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        InventDimCombinationServiceFindKeysResponse InventDimCombinationService.findKeys(InventDimCombinationServiceFindKeysRequest request)
        {
            return base.Channel.findKeys(request);
        }

        /// <remarks/>
        public EntityKey[] findKeys(CallContext CallContext, QueryCriteria QueryCriteria)
        {
            InventDimCombinationServiceFindKeysRequest inValue = new InventDimCombinationServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            InventDimCombinationServiceFindKeysResponse retVal = ((InventDimCombinationService)(this)).findKeys(inValue);
            return retVal.EntityKeyList;
        }

        /// <remarks/>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        Task<InventDimCombinationServiceFindKeysResponse> InventDimCombinationService.findKeysAsync(InventDimCombinationServiceFindKeysRequest request)
        {
            return base.Channel.findKeysAsync(request);
        }

        /// <remarks/>
        public Task<InventDimCombinationServiceFindKeysResponse> findKeysAsync(CallContext CallContext, QueryCriteria QueryCriteria)
        {
            InventDimCombinationServiceFindKeysRequest inValue = new InventDimCombinationServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((InventDimCombinationService)(this)).findKeysAsync(inValue);
        }
    }
}
