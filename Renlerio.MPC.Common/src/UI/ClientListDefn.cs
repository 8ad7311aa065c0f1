/*
 * Data contract that carries a client list definition as strings. Callers outside this assembly
 * can read the members but cannot set them, and DataContract serialization includes every marked
 * property.
 */
using System.Runtime.Serialization;

namespace Renlerio.MPC.Common.UI
{

    [DataContract]
    public sealed class ClientListDefn
    {
        [DataMember]
        public string List { get; internal set; }

        [DataMember]
        public string Headers { get; internal set; }

        [DataMember]
        public string Metadata { get; internal set; }

        [DataMember]
        public string PromotedColumnName { get; internal set; }

        [DataMember]
        public string ShowHeaders { get; internal set; }

    }

}
