// Service contracts and message contracts of the Ax2009ExpQueryService service reference, as svcutil writes
// them from the services' WSDL: one request and one response message an operation.
namespace Renlerio.MSAx.Core.Ax2009ExpQueryService {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ExpQueryServiceActivateBomVersionRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class ExpQueryServiceActivateBomVersionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org", Order=0)]
        public long _recId;
        
        public ExpQueryServiceActivateBomVersionRequest() {
        }
        
        public ExpQueryServiceActivateBomVersionRequest(long _recId) {
            this._recId = _recId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class activateBomVersionResponse {
        
        public activateBomVersionResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ExpQueryServiceGetActiveBomVersionForItemResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class ExpQueryServiceGetActiveBomVersionForItemResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org", Order=0)]
        public string response;
        
        public ExpQueryServiceGetActiveBomVersionForItemResponse() {
        }
        
        public ExpQueryServiceGetActiveBomVersionForItemResponse(string response) {
            this.response = response;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ExpQueryServiceCreateConfigIfNotExistRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class ExpQueryServiceCreateConfigIfNotExistRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org", Order=0)]
        public string configId;
        
        public ExpQueryServiceCreateConfigIfNotExistRequest() {
        }
        
        public ExpQueryServiceCreateConfigIfNotExistRequest(string configId) {
            this.configId = configId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ExpQueryServiceCreateConfigIfNotExistResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class ExpQueryServiceCreateConfigIfNotExistResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org", Order=0)]
        public string response;
        
        public ExpQueryServiceCreateConfigIfNotExistResponse() {
        }
        
        public ExpQueryServiceCreateConfigIfNotExistResponse(string response) {
            this.response = response;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getCompaniesRequest {
        
        public getCompaniesRequest() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ExpQueryServiceGetCompaniesResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public partial class ExpQueryServiceGetCompaniesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org", Order=0)]
        public string response;
        
        public ExpQueryServiceGetCompaniesResponse() {
        }
        
        public ExpQueryServiceGetCompaniesResponse(string response) {
            this.response = response;
        }
    }
}
