namespace Renlerio.MPC.WinApps.Common.Services {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Represents a License Info object
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseInfo", Namespace="http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public class LicenseInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string LicenseKeyField;
        
        private ProductSku LicensedSkuField;
        
        private string LicensedToField;
        
        private int UserCountField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// License Key String
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicenseKey {
            get {
                return this.LicenseKeyField;
            }
            set {
                this.LicenseKeyField = value;
            }
        }
        
        /// <summary>
        /// Licensed SKU
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProductSku LicensedSku {
            get {
                return this.LicensedSkuField;
            }
            set {
                this.LicensedSkuField = value;
            }
        }
        
        /// <summary>
        /// Licensed To
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicensedTo {
            get {
                return this.LicensedToField;
            }
            set {
                this.LicensedToField = value;
            }
        }
        
        /// <summary>
        /// Licensed Count
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int UserCount {
            get {
                return this.UserCountField;
            }
            set {
                this.UserCountField = value;
            }
        }
    }
}
