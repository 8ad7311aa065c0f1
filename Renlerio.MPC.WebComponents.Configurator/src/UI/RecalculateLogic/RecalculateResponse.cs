using System.Runtime.Serialization;

namespace Renlerio.MPC.WebComponents.Configurator.UI.RecalculateLogic
{
    /// <summary>
    /// The answer of Recalculate.ashx for one line item, written as JSON by
    /// DataContractJsonSerializer.
    /// </summary>
    [DataContract]
    public class RecalculateResponse
    {
        [DataMember]
        public int LineId { get; set; }

        /// <summary>
        /// The name of a <see cref="RecalculateStatus"/> value.
        /// </summary>
        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// Why the line was not recalculated, for the Exception and Failure statuses.
        /// </summary>
        [DataMember]
        public string ExceptionMsg { get; set; }

        /// <summary>
        /// For the Prompt status: the options the line holds that its model no longer has. Asked
        /// again with ignoreMissingOpts, the line is saved without them.
        /// </summary>
        [DataMember]
        public string[] MissingOptions { get; set; }
    }
}
