/*
 * Carries the outcome of one processed record as a data contract, adding the record's entity type,
 * configurable type name, key and RecId, all as strings, to the base result.
 */
using System.Runtime.Serialization;

namespace Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts
{
    [DataContract]
    public class ExpAxProcessedRecordResult : ExpAxResult
    {
        [DataMember]
        public string EntityType { get; set; }

        [DataMember]
        public string MSAxConfigurableTypeName { get; set; }

        [DataMember]
        public string EntityKey { get; set; }
        
        [DataMember]
        public string RecId { get; set; }

        public ExpAxProcessedRecordResult(ExpAxResultType resultType, string message, bool success) : base(resultType, message, success)
        {
        }
    }
}
