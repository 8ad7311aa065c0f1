/*
 * Data contract holding a result's success flag, type and message; BrokerNetSuiteResult copies all
 * three to and from it.
 */
using System.Runtime.Serialization;

namespace Renlerio.MPC.Common.Integration.NetSuite.Service.DataContracts
{
    [DataContract]
    public class ExpNetSuiteResult
    {
        [DataMember]
        public bool Success { get; internal set; }

        [DataMember]
        public string ResultType
        {
            get; internal set;
        }

        [DataMember]
        public string Message
        {
            get; internal set;
        }
    }
}
