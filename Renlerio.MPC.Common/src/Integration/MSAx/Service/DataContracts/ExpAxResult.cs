/*
 * Data contract carrying a result's success flag, type and message. All three members are
 * serialized, and their setters are internal, so outside the assembly only the constructor sets
 * them.
 */
using System.Runtime.Serialization;

namespace Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts
{
    [DataContract]
    public class ExpAxResult
    {
        [DataMember]
        public bool Success { get; internal set; }

        [DataMember]
        public ExpAxResultType ResultType { get; internal set; }

        [DataMember]
        public string Message { get; internal set; }

        public ExpAxResult(ExpAxResultType resultType, string message, bool success)
        {
            ResultType = resultType;
            Message = message;
            Success = success;
        }
    }
}
