namespace Renlerio.MPC.WinApps.Common.Services
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PublishParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public partial class PublishParameters
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] NotificationRecipients;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PurgeAll;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public System.IO.Stream PublishArchive;
        
        public PublishParameters()
        {
        }
        
        public PublishParameters(string[] NotificationRecipients, bool PurgeAll, string ServiceAccountPassword, string ServiceAccountUserName, bool UseIntegratedCredentials, System.IO.Stream PublishArchive)
        {
            this.NotificationRecipients = NotificationRecipients;
            this.PurgeAll = PurgeAll;
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.PublishArchive = PublishArchive;
        }
    }
}
