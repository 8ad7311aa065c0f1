namespace Renlerio.MPC.WinApps.Common.Services
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PublishResult", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public partial class PublishResult
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public string Message;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=1)]
        public Renlerio.MPC.WinApps.Common.Services.PublishStatus PublishStatus;
        
        public PublishResult()
        {
        }
        
        public PublishResult(string Message, Renlerio.MPC.WinApps.Common.Services.PublishStatus PublishStatus)
        {
            this.Message = Message;
            this.PublishStatus = PublishStatus;
        }
    }
}
