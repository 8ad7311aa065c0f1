#pragma warning disable 1591

namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Exp_ConfigHeaderDataContract", Namespace="http://schemas.datacontract.org/2004/07/Dynamics.Ax.Application")]
    [System.SerializableAttribute()]
    public class Exp_ConfigHeaderDataContract : XppObjectBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string configIdField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string configId {
            get {
                return this.configIdField;
            }
            set {
                if ((object.ReferenceEquals(this.configIdField, value) != true)) {
                    this.configIdField = value;
                    this.RaisePropertyChanged("configId");
                }
            }
        }
    }
}
#pragma warning restore 1591
