namespace Renlerio.MPC.WinApps.Common.Services
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPublishedInfoParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public partial class GetPublishedInfoParameters
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        public GetPublishedInfoParameters()
        {
        }
        
        public GetPublishedInfoParameters(string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials)
        {
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
        }
    }
}
