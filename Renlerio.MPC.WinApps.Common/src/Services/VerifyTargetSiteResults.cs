namespace Renlerio.MPC.WinApps.Common.Services
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="VerifyTargetSiteResults", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public partial class VerifyTargetSiteResults
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string Message;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool Result;
        
        public VerifyTargetSiteResults()
        {
        }
        
        public VerifyTargetSiteResults(string Message, bool Result)
        {
            this.Message = Message;
            this.Result = Result;
        }
    }
}
