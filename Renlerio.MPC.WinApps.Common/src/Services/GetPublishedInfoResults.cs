namespace Renlerio.MPC.WinApps.Common.Services
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPublishedInfoResults", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public partial class GetPublishedInfoResults
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string DatabaseName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string DatabaseVersion;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public Renlerio.MPC.WinApps.Common.Services.LicenseInfo LicenseInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public Renlerio.MPC.WinApps.Common.Services.PublishedData[] PublishedData;
        
        public GetPublishedInfoResults()
        {
        }
        
        public GetPublishedInfoResults(string DatabaseName, string DatabaseVersion, Renlerio.MPC.WinApps.Common.Services.LicenseInfo LicenseInfo, Renlerio.MPC.WinApps.Common.Services.PublishedData[] PublishedData)
        {
            this.DatabaseName = DatabaseName;
            this.DatabaseVersion = DatabaseVersion;
            this.LicenseInfo = LicenseInfo;
            this.PublishedData = PublishedData;
        }
    }
}
