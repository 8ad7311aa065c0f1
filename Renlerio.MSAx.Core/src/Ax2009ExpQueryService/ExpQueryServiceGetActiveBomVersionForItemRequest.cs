namespace Renlerio.MSAx.Core.Ax2009ExpQueryService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ExpQueryServiceGetActiveBomVersionForItemRequest", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public class ExpQueryServiceGetActiveBomVersionForItemRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org", Order=0)]
        public string color;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org", Order=1)]
        public string company;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org", Order=2)]
        public string configId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org", Order=3)]
        public string itemId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org", Order=4)]
        public string siteId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org", Order=5)]
        public string size;
        
        public ExpQueryServiceGetActiveBomVersionForItemRequest() {
        }
        
        public ExpQueryServiceGetActiveBomVersionForItemRequest(string color, string company, string configId, string itemId, string siteId, string size) {
            this.color = color;
            this.company = company;
            this.configId = configId;
            this.itemId = itemId;
            this.siteId = siteId;
            this.size = size;
        }
    }
}
