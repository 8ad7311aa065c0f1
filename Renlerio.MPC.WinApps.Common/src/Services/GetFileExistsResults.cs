namespace Renlerio.MPC.WinApps.Common.Services
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetFileExistsResults", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public partial class GetFileExistsResults
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.DateTime> FileLastModified;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string FileName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public int FileSize;
        
        public GetFileExistsResults()
        {
        }
        
        public GetFileExistsResults(System.Nullable<System.DateTime> FileLastModified, string FileName, int FileSize)
        {
            this.FileLastModified = FileLastModified;
            this.FileName = FileName;
            this.FileSize = FileSize;
        }
    }
}
