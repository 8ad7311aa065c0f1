using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Renlerio.MSAx.Core.Ax2012RenlerioServices
{
    [DebuggerStepThrough()]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class ItemServiceClient : ClientBase<ItemService>, ItemService
    {
        public ItemServiceClient()
        {
        }

        public ItemServiceClient(string endpointConfigurationName) :
            base(endpointConfigurationName)
        {
        }

        public ItemServiceClient(string endpointConfigurationName, string remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public ItemServiceClient(
            string endpointConfigurationName,
            EndpointAddress remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public ItemServiceClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
            base(binding, remoteAddress)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        ItemServiceCreateResponse ItemService.create(ItemServiceCreateRequest request)
        {
            return base.Channel.create(request);
        }

        public EntityKey[] create(CallContext CallContext, AxdItem Item)
        {
            ItemServiceCreateRequest inValue = new ItemServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.Item = Item;
            ItemServiceCreateResponse retVal = ((ItemService)(this)).create(inValue);
            return retVal.EntityKeyList;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ItemServiceCreateResponse> ItemService.createAsync(ItemServiceCreateRequest request)
        {
            return base.Channel.createAsync(request);
        }

        public Task<ItemServiceCreateResponse> createAsync(CallContext CallContext, AxdItem Item)
        {
            ItemServiceCreateRequest inValue = new ItemServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.Item = Item;
            return ((ItemService)(this)).createAsync(inValue);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        ItemServiceFindResponse ItemService.find(ItemServiceFindRequest request)
        {
            return base.Channel.find(request);
        }

        public AxdItem find(CallContext CallContext, QueryCriteria QueryCriteria)
        {
            ItemServiceFindRequest inValue = new ItemServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            ItemServiceFindResponse retVal = ((ItemService)(this)).find(inValue);
            return retVal.Item;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ItemServiceFindResponse> ItemService.findAsync(ItemServiceFindRequest request)
        {
            return base.Channel.findAsync(request);
        }

        public Task<ItemServiceFindResponse> findAsync(CallContext CallContext, QueryCriteria QueryCriteria)
        {
            ItemServiceFindRequest inValue = new ItemServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((ItemService)(this)).findAsync(inValue);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        ItemServiceGetChangedKeysResponse ItemService.getChangedKeys(ItemServiceGetChangedKeysRequest request)
        {
            return base.Channel.getChangedKeys(request);
        }

        public EntityKeyPage getChangedKeys(CallContext CallContext, DocumentPaging DocumentPaging, System.DateTime _changedDateTime)
        {
            ItemServiceGetChangedKeysRequest inValue = new ItemServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            ItemServiceGetChangedKeysResponse retVal = ((ItemService)(this)).getChangedKeys(inValue);
            return retVal.EntityKeyPage;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ItemServiceGetChangedKeysResponse> ItemService.getChangedKeysAsync(ItemServiceGetChangedKeysRequest request)
        {
            return base.Channel.getChangedKeysAsync(request);
        }

        public Task<ItemServiceGetChangedKeysResponse> getChangedKeysAsync(CallContext CallContext, DocumentPaging DocumentPaging, System.DateTime _changedDateTime)
        {
            ItemServiceGetChangedKeysRequest inValue = new ItemServiceGetChangedKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            inValue._changedDateTime = _changedDateTime;
            return ((ItemService)(this)).getChangedKeysAsync(inValue);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        ItemServiceGetKeysResponse ItemService.getKeys(ItemServiceGetKeysRequest request)
        {
            return base.Channel.getKeys(request);
        }

        public EntityKeyPage getKeys(CallContext CallContext, DocumentPaging DocumentPaging)
        {
            ItemServiceGetKeysRequest inValue = new ItemServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            ItemServiceGetKeysResponse retVal = ((ItemService)(this)).getKeys(inValue);
            return retVal.EntityKeyPage;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ItemServiceGetKeysResponse> ItemService.getKeysAsync(ItemServiceGetKeysRequest request)
        {
            return base.Channel.getKeysAsync(request);
        }

        public Task<ItemServiceGetKeysResponse> getKeysAsync(CallContext CallContext, DocumentPaging DocumentPaging)
        {
            ItemServiceGetKeysRequest inValue = new ItemServiceGetKeysRequest();
            inValue.CallContext = CallContext;
            inValue.DocumentPaging = DocumentPaging;
            return ((ItemService)(this)).getKeysAsync(inValue);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        ItemServiceFindKeysResponse ItemService.findKeys(ItemServiceFindKeysRequest request)
        {
            return base.Channel.findKeys(request);
        }

        public EntityKey[] findKeys(CallContext CallContext, QueryCriteria QueryCriteria)
        {
            ItemServiceFindKeysRequest inValue = new ItemServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            ItemServiceFindKeysResponse retVal = ((ItemService)(this)).findKeys(inValue);
            return retVal.EntityKeyList;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ItemServiceFindKeysResponse> ItemService.findKeysAsync(ItemServiceFindKeysRequest request)
        {
            return base.Channel.findKeysAsync(request);
        }

        public Task<ItemServiceFindKeysResponse> findKeysAsync(CallContext CallContext, QueryCriteria QueryCriteria)
        {
            ItemServiceFindKeysRequest inValue = new ItemServiceFindKeysRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((ItemService)(this)).findKeysAsync(inValue);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        ItemServiceReadResponse ItemService.read(ItemServiceReadRequest request)
        {
            return base.Channel.read(request);
        }

        public AxdItem read(CallContext CallContext, EntityKey[] EntityKeyList)
        {
            ItemServiceReadRequest inValue = new ItemServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            ItemServiceReadResponse retVal = ((ItemService)(this)).read(inValue);
            return retVal.Item;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ItemServiceReadResponse> ItemService.readAsync(ItemServiceReadRequest request)
        {
            return base.Channel.readAsync(request);
        }

        public Task<ItemServiceReadResponse> readAsync(CallContext CallContext, EntityKey[] EntityKeyList)
        {
            ItemServiceReadRequest inValue = new ItemServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            return ((ItemService)(this)).readAsync(inValue);
        }
    }
}
