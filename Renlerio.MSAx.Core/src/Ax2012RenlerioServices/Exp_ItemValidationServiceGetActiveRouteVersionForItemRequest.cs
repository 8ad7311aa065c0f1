namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ItemValidationServiceGetActiveRouteVersionForItemRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public class Exp_ItemValidationServiceGetActiveRouteVersionForItemRequest {
        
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
        
        public Exp_ItemValidationServiceGetActiveRouteVersionForItemRequest() {
        }
        
        public Exp_ItemValidationServiceGetActiveRouteVersionForItemRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string itemId, string company, string configId, string color, string size, string style, string siteId) {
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
}
