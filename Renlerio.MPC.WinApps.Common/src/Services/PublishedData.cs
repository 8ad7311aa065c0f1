namespace Renlerio.MPC.WinApps.Common.Services {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Represents a Published Data object
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PublishedData", Namespace="http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public class PublishedData : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.DateTime DatePublishedField;
        
        private string NameField;
        
        private bool PublishRequiredField;
        
        private System.Guid PublishSetIdField;
        
        private string PublishedByField;
        
        private string PublishedFromField;
        
        private string SourceDbNameField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Date Published
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DatePublished {
            get {
                return this.DatePublishedField;
            }
            set {
                this.DatePublishedField = value;
            }
        }
        
        /// <summary>
        /// Name
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
        
        /// <summary>
        /// Publish Required
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PublishRequired {
            get {
                return this.PublishRequiredField;
            }
            set {
                this.PublishRequiredField = value;
            }
        }
        
        /// <summary>
        /// Publish SetID
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid PublishSetId {
            get {
                return this.PublishSetIdField;
            }
            set {
                this.PublishSetIdField = value;
            }
        }
        
        /// <summary>
        /// Published By
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PublishedBy {
            get {
                return this.PublishedByField;
            }
            set {
                this.PublishedByField = value;
            }
        }
        
        /// <summary>
        /// Published From
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PublishedFrom {
            get {
                return this.PublishedFromField;
            }
            set {
                this.PublishedFromField = value;
            }
        }
        
        /// <summary>
        /// Source Database Name
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SourceDbName {
            get {
                return this.SourceDbNameField;
            }
            set {
                this.SourceDbNameField = value;
            }
        }
    }
}
