namespace Renlerio.MPC.Common.Network.Services;

using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;

[MessageContract(WrapperName = "PublishResult", WrapperNamespace = "http://services.renlerio.com/2011/07/publisher", IsWrapped = true)]
[EditorBrowsable(EditorBrowsableState.Advanced)]
[DebuggerStepThrough]
[GeneratedCode("System.ServiceModel", "4.0.0.0")]
public class PublishResult
{
    [MessageBodyMember(Namespace = "http://services.renlerio.com/2011/07/publisher", Order = 0)]
    public string Message;

    [MessageBodyMember(Namespace = "http://services.renlerio.com/2011/07/publisher", Order = 1)]
    public PublishStatus PublishStatus;

    public PublishResult() { }

    public PublishResult(string Message, PublishStatus PublishStatus)
    {
        this.Message = Message;
        this.PublishStatus = PublishStatus;
    }
}
