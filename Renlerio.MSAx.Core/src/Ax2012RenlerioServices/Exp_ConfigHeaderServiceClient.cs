// The Exp_ConfigHeaderService custom service (creates the configuration header), as svcutil writes it
// from the service's WSDL.
namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", ConfigurationName="Ax2012RenlerioServices.Exp_ConfigHeaderService")]
    public interface Exp_ConfigHeaderService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigHeaderService/CreateConfigIfNotExist", ReplyAction="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigHeaderService/CreateConfigIfNotExistResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Renlerio.MSAx.Core.Ax2012RenlerioServices.AifFault), Action="http://schemas.microsoft.com/dynamics/2008/01/services/Exp_ConfigHeaderService/CreateConfigIfNotExistAifFaultFault", Name="AifFault", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Fault")]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderServiceCreateConfigIfNotExistResponse CreateConfigIfNotExist(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderServiceCreateConfigIfNotExistRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface Exp_ConfigHeaderServiceChannel : Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderService, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigHeaderServiceCreateConfigIfNotExistRequest", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ConfigHeaderServiceCreateConfigIfNotExistRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://schemas.microsoft.com/dynamics/2010/01/datacontracts")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public string configId;
        
        public Exp_ConfigHeaderServiceCreateConfigIfNotExistRequest() {
        }
        
        public Exp_ConfigHeaderServiceCreateConfigIfNotExistRequest(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string configId) {
            this.CallContext = CallContext;
            this.configId = configId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Exp_ConfigHeaderServiceCreateConfigIfNotExistResponse", WrapperNamespace="http://schemas.microsoft.com/dynamics/2008/01/services", IsWrapped=true)]
    public partial class Exp_ConfigHeaderServiceCreateConfigIfNotExistResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/services", Order=0)]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderDataContract response;
        
        public Exp_ConfigHeaderServiceCreateConfigIfNotExistResponse() {
        }
        
        public Exp_ConfigHeaderServiceCreateConfigIfNotExistResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderDataContract response) {
            this.response = response;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class Exp_ConfigHeaderServiceClient : System.ServiceModel.ClientBase<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderService>, Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderService {
        
        public Exp_ConfigHeaderServiceClient() {
        }
        
        public Exp_ConfigHeaderServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Exp_ConfigHeaderServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Exp_ConfigHeaderServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Exp_ConfigHeaderServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderServiceCreateConfigIfNotExistResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderService.CreateConfigIfNotExist(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderServiceCreateConfigIfNotExistRequest request) {
            return base.Channel.CreateConfigIfNotExist(request);
        }
        
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderDataContract CreateConfigIfNotExist(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, string configId) {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderServiceCreateConfigIfNotExistRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderServiceCreateConfigIfNotExistRequest();
            inValue.CallContext = CallContext;
            inValue.configId = configId;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderServiceCreateConfigIfNotExistResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_ConfigHeaderService)(this)).CreateConfigIfNotExist(inValue);
            return retVal.response;
        }
    }
}
