using System.Runtime.Serialization;

namespace Renlerio.MPC.WinApps.Common.Services
{
    /// <summary>
    /// Represents a Queued Data object
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "QueuedItem", Namespace = "http://schemas.datacontract.org/2004/07/Renlerio.Services.Publisher.Contracts")]
    public class QueuedItem : object, System.Runtime.Serialization.IExtensibleDataObject
    {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private System.DateTime BeginProcessingDateTimeField;

        private System.DateTime QueuedDateTimeField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        /// <summary>
        /// Begin Times
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime BeginProcessingDateTime
        {
            get
            {
                return this.BeginProcessingDateTimeField;
            }
            set
            {
                this.BeginProcessingDateTimeField = value;
            }
        }

        /// <summary>
        /// Queued Date Time
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime QueuedDateTime
        {
            get
            {
                return this.QueuedDateTimeField;
            }
            set
            {
                this.QueuedDateTimeField = value;
            }
        }
    }
}
