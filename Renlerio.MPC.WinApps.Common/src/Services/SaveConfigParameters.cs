namespace Renlerio.MPC.WinApps.Common.Services
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SaveConfigParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public partial class SaveConfigParameters
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public Renlerio.MPC.WinApps.Common.Services.ConfigInfo Config;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        public SaveConfigParameters()
        {
        }
        
        public SaveConfigParameters(Renlerio.MPC.WinApps.Common.Services.ConfigInfo Config, string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials)
        {
            this.Config = Config;
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
        }
    }
}
