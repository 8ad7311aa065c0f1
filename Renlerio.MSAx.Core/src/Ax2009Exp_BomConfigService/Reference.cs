namespace Renlerio.MSAx.Core.Ax2009Exp_BomConfigService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceCreateRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public class Exp_BomConfigServiceCreateRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig")]
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig Exp_BomConfig;
        
        public Exp_BomConfigServiceCreateRequest() {
        }
        
        public Exp_BomConfigServiceCreateRequest(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig Exp_BomConfig) {
            this.Exp_BomConfig = Exp_BomConfig;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_BomConfigServiceReadResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public class Exp_BomConfigServiceReadResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Exp_BomConfig")]
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig Exp_BomConfig;
        
        public Exp_BomConfigServiceReadResponse() {
        }
        
        public Exp_BomConfigServiceReadResponse(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig Exp_BomConfig) {
            this.Exp_BomConfig = Exp_BomConfig;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class Exp_BomConfigServiceClient : System.ServiceModel.ClientBase<Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService>, Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService {

        public Exp_BomConfigServiceClient() {
        }
        
        public Exp_BomConfigServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Exp_BomConfigServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Exp_BomConfigServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Exp_BomConfigServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindResponse Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService.find(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindRequest request) {
            return base.Channel.find(request);
        }
        
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig find(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.QueryCriteria QueryCriteria) {
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindRequest();
            inValue.QueryCriteria = QueryCriteria;
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindResponse retVal = ((Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService)(this)).find(inValue);
            return retVal.Exp_BomConfig;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindResponse> Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService.findAsync(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindRequest request) {
            return base.Channel.findAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindResponse> findAsync(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.QueryCriteria QueryCriteria) {
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindRequest();
            inValue.QueryCriteria = QueryCriteria;
            return ((Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService)(this)).findAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.updateResponse Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService.update(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceUpdateRequest request) {
            return base.Channel.update(request);
        }
        
        public void update(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig Exp_BomConfig) {
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceUpdateRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceUpdateRequest();
            inValue.EntityKeyList = EntityKeyList;
            inValue.Exp_BomConfig = Exp_BomConfig;
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.updateResponse retVal = ((Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService)(this)).update(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.updateResponse> Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService.updateAsync(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceUpdateRequest request) {
            return base.Channel.updateAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.updateResponse> updateAsync(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig Exp_BomConfig) {
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceUpdateRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceUpdateRequest();
            inValue.EntityKeyList = EntityKeyList;
            inValue.Exp_BomConfig = Exp_BomConfig;
            return ((Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService)(this)).updateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceCreateResponse Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService.create(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceCreateRequest request) {
            return base.Channel.create(request);
        }
        
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] create(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig Exp_BomConfig) {
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceCreateRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceCreateRequest();
            inValue.Exp_BomConfig = Exp_BomConfig;
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceCreateResponse retVal = ((Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService)(this)).create(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceCreateResponse> Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService.createAsync(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceCreateRequest request) {
            return base.Channel.createAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceCreateResponse> createAsync(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig Exp_BomConfig) {
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceCreateRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceCreateRequest();
            inValue.Exp_BomConfig = Exp_BomConfig;
            return ((Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService)(this)).createAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.deleteResponse Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService.delete(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceDeleteRequest request) {
            return base.Channel.delete(request);
        }
        
        public void delete(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList) {
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceDeleteRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceDeleteRequest();
            inValue.EntityKeyList = EntityKeyList;
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.deleteResponse retVal = ((Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService)(this)).delete(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.deleteResponse> Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService.deleteAsync(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceDeleteRequest request) {
            return base.Channel.deleteAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.deleteResponse> deleteAsync(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList) {
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceDeleteRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceDeleteRequest();
            inValue.EntityKeyList = EntityKeyList;
            return ((Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService)(this)).deleteAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindKeysResponse Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService.findKeys(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindKeysRequest request) {
            return base.Channel.findKeys(request);
        }
        
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] findKeys(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.QueryCriteria QueryCriteria) {
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindKeysRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindKeysRequest();
            inValue.QueryCriteria = QueryCriteria;
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindKeysResponse retVal = ((Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService)(this)).findKeys(inValue);
            return retVal.EntityKeyList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindKeysResponse> Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService.findKeysAsync(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindKeysRequest request) {
            return base.Channel.findKeysAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindKeysResponse> findKeysAsync(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.QueryCriteria QueryCriteria) {
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindKeysRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceFindKeysRequest();
            inValue.QueryCriteria = QueryCriteria;
            return ((Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService)(this)).findKeysAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceReadResponse Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService.read(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceReadRequest request) {
            return base.Channel.read(request);
        }
        
        public Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.AxdExp_BomConfig read(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList) {
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceReadRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceReadRequest();
            inValue.EntityKeyList = EntityKeyList;
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceReadResponse retVal = ((Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService)(this)).read(inValue);
            return retVal.Exp_BomConfig;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceReadResponse> Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService.readAsync(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceReadRequest request) {
            return base.Channel.readAsync(request);
        }
        
        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceReadResponse> readAsync(Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.EntityKey[] EntityKeyList) {
            Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceReadRequest inValue = new Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigServiceReadRequest();
            inValue.EntityKeyList = EntityKeyList;
            return ((Renlerio.MSAx.Core.Ax2009Exp_BomConfigService.Exp_BomConfigService)(this)).readAsync(inValue);
        }
    }
}
