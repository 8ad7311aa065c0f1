namespace Renlerio.MPC.WinApps.Common.Services
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="OperationStatus", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public partial class OperationStatus
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public int QueuePosition;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=1)]
        public Renlerio.MPC.WinApps.Common.Services.QueuedItem RequestBeingProcessed;
        
        public OperationStatus()
        {
        }
        
        public OperationStatus(int QueuePosition, Renlerio.MPC.WinApps.Common.Services.QueuedItem RequestBeingProcessed)
        {
            this.QueuePosition = QueuePosition;
            this.RequestBeingProcessed = RequestBeingProcessed;
        }
    }
}
