namespace Renlerio.MSAx.Core.Ax2009ExpQueryService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ExpQueryServiceClient : System.ServiceModel.ClientBase<ExpQueryService>, ExpQueryService {
        
        public ExpQueryServiceClient() {
        }
        
        public ExpQueryServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ExpQueryServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ExpQueryServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ExpQueryServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        activateBomVersionResponse ExpQueryService.activateBomVersion(ExpQueryServiceActivateBomVersionRequest request) {
            return base.Channel.activateBomVersion(request);
        }
        
        public void activateBomVersion(long _recId) {
            ExpQueryServiceActivateBomVersionRequest inValue = new ExpQueryServiceActivateBomVersionRequest();
            inValue._recId = _recId;
            activateBomVersionResponse retVal = ((ExpQueryService)(this)).activateBomVersion(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<activateBomVersionResponse> ExpQueryService.activateBomVersionAsync(ExpQueryServiceActivateBomVersionRequest request) {
            return base.Channel.activateBomVersionAsync(request);
        }
        
        public System.Threading.Tasks.Task<activateBomVersionResponse> activateBomVersionAsync(long _recId) {
            ExpQueryServiceActivateBomVersionRequest inValue = new ExpQueryServiceActivateBomVersionRequest();
            inValue._recId = _recId;
            return ((ExpQueryService)(this)).activateBomVersionAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ExpQueryServiceGetActiveBomVersionForItemResponse ExpQueryService.getActiveBomVersionForItem(ExpQueryServiceGetActiveBomVersionForItemRequest request) {
            return base.Channel.getActiveBomVersionForItem(request);
        }
        
        public string getActiveBomVersionForItem(string color, string company, string configId, string itemId, string siteId, string size) {
            ExpQueryServiceGetActiveBomVersionForItemRequest inValue = new ExpQueryServiceGetActiveBomVersionForItemRequest();
            inValue.color = color;
            inValue.company = company;
            inValue.configId = configId;
            inValue.itemId = itemId;
            inValue.siteId = siteId;
            inValue.size = size;
            ExpQueryServiceGetActiveBomVersionForItemResponse retVal = ((ExpQueryService)(this)).getActiveBomVersionForItem(inValue);
            return retVal.response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ExpQueryServiceGetActiveBomVersionForItemResponse> ExpQueryService.getActiveBomVersionForItemAsync(ExpQueryServiceGetActiveBomVersionForItemRequest request) {
            return base.Channel.getActiveBomVersionForItemAsync(request);
        }
        
        public System.Threading.Tasks.Task<ExpQueryServiceGetActiveBomVersionForItemResponse> getActiveBomVersionForItemAsync(string color, string company, string configId, string itemId, string siteId, string size) {
            ExpQueryServiceGetActiveBomVersionForItemRequest inValue = new ExpQueryServiceGetActiveBomVersionForItemRequest();
            inValue.color = color;
            inValue.company = company;
            inValue.configId = configId;
            inValue.itemId = itemId;
            inValue.siteId = siteId;
            inValue.size = size;
            return ((ExpQueryService)(this)).getActiveBomVersionForItemAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ExpQueryServiceCreateConfigIfNotExistResponse ExpQueryService.CreateConfigIfNotExist(ExpQueryServiceCreateConfigIfNotExistRequest request) {
            return base.Channel.CreateConfigIfNotExist(request);
        }
        
        public string CreateConfigIfNotExist(string configId) {
            ExpQueryServiceCreateConfigIfNotExistRequest inValue = new ExpQueryServiceCreateConfigIfNotExistRequest();
            inValue.configId = configId;
            ExpQueryServiceCreateConfigIfNotExistResponse retVal = ((ExpQueryService)(this)).CreateConfigIfNotExist(inValue);
            return retVal.response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ExpQueryServiceCreateConfigIfNotExistResponse> ExpQueryService.CreateConfigIfNotExistAsync(ExpQueryServiceCreateConfigIfNotExistRequest request) {
            return base.Channel.CreateConfigIfNotExistAsync(request);
        }
        
        public System.Threading.Tasks.Task<ExpQueryServiceCreateConfigIfNotExistResponse> CreateConfigIfNotExistAsync(string configId) {
            ExpQueryServiceCreateConfigIfNotExistRequest inValue = new ExpQueryServiceCreateConfigIfNotExistRequest();
            inValue.configId = configId;
            return ((ExpQueryService)(this)).CreateConfigIfNotExistAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ExpQueryServiceGetCompaniesResponse ExpQueryService.getCompanies(getCompaniesRequest request) {
            return base.Channel.getCompanies(request);
        }
        
        public string getCompanies() {
            getCompaniesRequest inValue = new getCompaniesRequest();
            ExpQueryServiceGetCompaniesResponse retVal = ((ExpQueryService)(this)).getCompanies(inValue);
            return retVal.response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ExpQueryServiceGetCompaniesResponse> ExpQueryService.getCompaniesAsync(getCompaniesRequest request) {
            return base.Channel.getCompaniesAsync(request);
        }
        
        public System.Threading.Tasks.Task<ExpQueryServiceGetCompaniesResponse> getCompaniesAsync() {
            getCompaniesRequest inValue = new getCompaniesRequest();
            return ((ExpQueryService)(this)).getCompaniesAsync(inValue);
        }
    }
}
