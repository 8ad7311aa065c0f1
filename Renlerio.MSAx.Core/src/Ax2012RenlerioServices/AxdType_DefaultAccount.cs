using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Renlerio.MSAx.Core.Ax2012RenlerioServices
{

    [GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/sharedtypes")]
    public class AxdType_DefaultAccount : object, INotifyPropertyChanged {
        
        private string mainAccountField;
        
        [XmlElementAttribute(Order=0)]
        public string MainAccount {
            get {
                return this.mainAccountField;
            }
            set {
                this.mainAccountField = value;
                this.RaisePropertyChanged("MainAccount");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
