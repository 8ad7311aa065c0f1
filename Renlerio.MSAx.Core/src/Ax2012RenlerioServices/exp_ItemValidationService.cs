namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceGetActiveBomVersionForItemRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public class Exp_ItemValidationServiceGetActiveBomVersionForItemRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public string itemId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=1)]
        public string company;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=2)]
        public string configId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=3)]
        public string color;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=4)]
        public string size;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=5)]
        public string style;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=6)]
        public string siteId;
        
        public Exp_ItemValidationServiceGetActiveBomVersionForItemRequest() {
        }
        
        public Exp_ItemValidationServiceGetActiveBomVersionForItemRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string itemId, string company, string configId, string color, string size, string style, string siteId) {
            this.CallContext = CallContext;
            this.itemId = itemId;
            this.company = company;
            this.configId = configId;
            this.color = color;
            this.size = size;
            this.style = style;
            this.siteId = siteId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class Exp_ItemValidationServiceClient : System.ServiceModel.ClientBase<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService>, Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService {
        
        public Exp_ItemValidationServiceClient() {
        }
        
        public Exp_ItemValidationServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Exp_ItemValidationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Exp_ItemValidationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Exp_ItemValidationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceActivateRouteResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.ActivateRoute(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceActivateRouteRequest request) {
            return base.Channel.ActivateRoute(request);
        }
        
        public void ActivateRoute(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, long _recId, string company) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceActivateRouteRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceActivateRouteRequest();
            inValue.CallContext = CallContext;
            inValue._recId = _recId;
            inValue.company = company;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceActivateRouteResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).ActivateRoute(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceActivateRouteResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.ActivateRouteAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceActivateRouteRequest request) {
            return base.Channel.ActivateRouteAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceActivateRouteResponse> ActivateRouteAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, long _recId, string company) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceActivateRouteRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceActivateRouteRequest();
            inValue.CallContext = CallContext;
            inValue._recId = _recId;
            inValue.company = company;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).ActivateRouteAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateDistinctProductVariantResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.validateDistinctProductVariant(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateDistinctProductVariantRequest request) {
            return base.Channel.validateDistinctProductVariant(request);
        }
        
        public bool validateDistinctProductVariant(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string displayProductNumber, string productMaster) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateDistinctProductVariantRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateDistinctProductVariantRequest();
            inValue.CallContext = CallContext;
            inValue.displayProductNumber = displayProductNumber;
            inValue.productMaster = productMaster;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateDistinctProductVariantResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).validateDistinctProductVariant(inValue);
            return retVal.response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateDistinctProductVariantResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.validateDistinctProductVariantAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateDistinctProductVariantRequest request) {
            return base.Channel.validateDistinctProductVariantAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateDistinctProductVariantResponse> validateDistinctProductVariantAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string displayProductNumber, string productMaster) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateDistinctProductVariantRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateDistinctProductVariantRequest();
            inValue.CallContext = CallContext;
            inValue.displayProductNumber = displayProductNumber;
            inValue.productMaster = productMaster;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).validateDistinctProductVariantAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterColorResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.validateProductMasterColor(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterColorRequest request) {
            return base.Channel.validateProductMasterColor(request);
        }
        
        public bool validateProductMasterColor(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string productMaster, string colorId) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterColorRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterColorRequest();
            inValue.CallContext = CallContext;
            inValue.productMaster = productMaster;
            inValue.colorId = colorId;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterColorResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).validateProductMasterColor(inValue);
            return retVal.response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterColorResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.validateProductMasterColorAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterColorRequest request) {
            return base.Channel.validateProductMasterColorAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterColorResponse> validateProductMasterColorAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string productMaster, string colorId) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterColorRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterColorRequest();
            inValue.CallContext = CallContext;
            inValue.productMaster = productMaster;
            inValue.colorId = colorId;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).validateProductMasterColorAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveRouteVersionForItemResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.getActiveRouteVersionForItem(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveRouteVersionForItemRequest request) {
            return base.Channel.getActiveRouteVersionForItem(request);
        }
        
        public string getActiveRouteVersionForItem(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string itemId, string company, string configId, string color, string size, string style, string siteId) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveRouteVersionForItemRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveRouteVersionForItemRequest();
            inValue.CallContext = CallContext;
            inValue.itemId = itemId;
            inValue.company = company;
            inValue.configId = configId;
            inValue.color = color;
            inValue.size = size;
            inValue.style = style;
            inValue.siteId = siteId;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveRouteVersionForItemResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).getActiveRouteVersionForItem(inValue);
            return retVal.response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveRouteVersionForItemResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.getActiveRouteVersionForItemAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveRouteVersionForItemRequest request) {
            return base.Channel.getActiveRouteVersionForItemAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveRouteVersionForItemResponse> getActiveRouteVersionForItemAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string itemId, string company, string configId, string color, string size, string style, string siteId) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveRouteVersionForItemRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveRouteVersionForItemRequest();
            inValue.CallContext = CallContext;
            inValue.itemId = itemId;
            inValue.company = company;
            inValue.configId = configId;
            inValue.color = color;
            inValue.size = size;
            inValue.style = style;
            inValue.siteId = siteId;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).getActiveRouteVersionForItemAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterStyleResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.validateProductMasterStyle(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterStyleRequest request) {
            return base.Channel.validateProductMasterStyle(request);
        }
        
        public bool validateProductMasterStyle(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string productMaster, string styleId) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterStyleRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterStyleRequest();
            inValue.CallContext = CallContext;
            inValue.productMaster = productMaster;
            inValue.styleId = styleId;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterStyleResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).validateProductMasterStyle(inValue);
            return retVal.response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterStyleResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.validateProductMasterStyleAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterStyleRequest request) {
            return base.Channel.validateProductMasterStyleAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterStyleResponse> validateProductMasterStyleAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string productMaster, string styleId) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterStyleRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterStyleRequest();
            inValue.CallContext = CallContext;
            inValue.productMaster = productMaster;
            inValue.styleId = styleId;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).validateProductMasterStyleAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterConfigurationResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.validateProductMasterConfiguration(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterConfigurationRequest request) {
            return base.Channel.validateProductMasterConfiguration(request);
        }
        
        public bool validateProductMasterConfiguration(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string productMaster, string configId) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterConfigurationRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterConfigurationRequest();
            inValue.CallContext = CallContext;
            inValue.productMaster = productMaster;
            inValue.configId = configId;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterConfigurationResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).validateProductMasterConfiguration(inValue);
            return retVal.response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterConfigurationResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.validateProductMasterConfigurationAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterConfigurationRequest request) {
            return base.Channel.validateProductMasterConfigurationAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterConfigurationResponse> validateProductMasterConfigurationAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string productMaster, string configId) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterConfigurationRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterConfigurationRequest();
            inValue.CallContext = CallContext;
            inValue.productMaster = productMaster;
            inValue.configId = configId;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).validateProductMasterConfigurationAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateInventDimCombinationResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.validateInventDimCombination(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateInventDimCombinationRequest request) {
            return base.Channel.validateInventDimCombination(request);
        }
        
        public bool validateInventDimCombination(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string displayProductNumber, string company) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateInventDimCombinationRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateInventDimCombinationRequest();
            inValue.CallContext = CallContext;
            inValue.displayProductNumber = displayProductNumber;
            inValue.company = company;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateInventDimCombinationResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).validateInventDimCombination(inValue);
            return retVal.response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateInventDimCombinationResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.validateInventDimCombinationAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateInventDimCombinationRequest request) {
            return base.Channel.validateInventDimCombinationAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateInventDimCombinationResponse> validateInventDimCombinationAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string displayProductNumber, string company) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateInventDimCombinationRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateInventDimCombinationRequest();
            inValue.CallContext = CallContext;
            inValue.displayProductNumber = displayProductNumber;
            inValue.company = company;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).validateInventDimCombinationAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveBomVersionForItemResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.getActiveBomVersionForItem(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveBomVersionForItemRequest request) {
            return base.Channel.getActiveBomVersionForItem(request);
        }
        
        public string getActiveBomVersionForItem(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string itemId, string company, string configId, string color, string size, string style, string siteId) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveBomVersionForItemRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveBomVersionForItemRequest();
            inValue.CallContext = CallContext;
            inValue.itemId = itemId;
            inValue.company = company;
            inValue.configId = configId;
            inValue.color = color;
            inValue.size = size;
            inValue.style = style;
            inValue.siteId = siteId;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveBomVersionForItemResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).getActiveBomVersionForItem(inValue);
            return retVal.response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveBomVersionForItemResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.getActiveBomVersionForItemAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveBomVersionForItemRequest request) {
            return base.Channel.getActiveBomVersionForItemAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveBomVersionForItemResponse> getActiveBomVersionForItemAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string itemId, string company, string configId, string color, string size, string style, string siteId) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveBomVersionForItemRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceGetActiveBomVersionForItemRequest();
            inValue.CallContext = CallContext;
            inValue.itemId = itemId;
            inValue.company = company;
            inValue.configId = configId;
            inValue.color = color;
            inValue.size = size;
            inValue.style = style;
            inValue.siteId = siteId;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).getActiveBomVersionForItemAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterSizeResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.validateProductMasterSize(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterSizeRequest request) {
            return base.Channel.validateProductMasterSize(request);
        }
        
        public bool validateProductMasterSize(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string productMaster, string sizeId) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterSizeRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterSizeRequest();
            inValue.CallContext = CallContext;
            inValue.productMaster = productMaster;
            inValue.sizeId = sizeId;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterSizeResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).validateProductMasterSize(inValue);
            return retVal.response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterSizeResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService.validateProductMasterSizeAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterSizeRequest request) {
            return base.Channel.validateProductMasterSizeAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterSizeResponse> validateProductMasterSizeAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string productMaster, string sizeId) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterSizeRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationServiceValidateProductMasterSizeRequest();
            inValue.CallContext = CallContext;
            inValue.productMaster = productMaster;
            inValue.sizeId = sizeId;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ItemValidationService)(this)).validateProductMasterSizeAsync(inValue);
        }
    }
}
