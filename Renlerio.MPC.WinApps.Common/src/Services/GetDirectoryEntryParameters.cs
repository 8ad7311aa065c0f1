namespace Renlerio.MPC.WinApps.Common.Services
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDirectoryEntryParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public partial class GetDirectoryEntryParameters
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Collections.Generic.Dictionary<string, string> Filters;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string RootDirectory;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        public GetDirectoryEntryParameters()
        {
        }
        
        public GetDirectoryEntryParameters(System.Collections.Generic.Dictionary<string, string> Filters, string RootDirectory, string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials)
        {
            this.Filters = Filters;
            this.RootDirectory = RootDirectory;
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
        }
    }
}
