namespace Renlerio.MPC.Common.Network.Services;

using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;

[MessageContract(WrapperName = "OperationStatus", WrapperNamespace = "http://services.renlerio.com/2011/07/publisher", IsWrapped = true)]
[EditorBrowsable(EditorBrowsableState.Advanced)]
[DebuggerStepThrough]
[GeneratedCode("System.ServiceModel", "4.0.0.0")]
public class OperationStatus
{
    [MessageBodyMember(Namespace = "http://services.renlerio.com/2011/07/publisher", Order = 0)]
    public int QueuePosition;

    [MessageBodyMember(Namespace = "http://services.renlerio.com/2011/07/publisher", Order = 1)]
    public QueuedItem RequestBeingProcessed;

    public OperationStatus() { }

    public OperationStatus(int QueuePosition, QueuedItem RequestBeingProcessed)
    {
        this.QueuePosition = QueuePosition;
        this.RequestBeingProcessed = RequestBeingProcessed;
    }
}
