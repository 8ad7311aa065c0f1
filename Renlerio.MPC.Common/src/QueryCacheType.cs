/*
 * Query cache scopes; None serializes to XML as Disabled.
 */
using System.Xml.Serialization;

namespace Renlerio.MPC.Common
{
    public enum QueryCacheType
    {
        [XmlEnum("Disabled")]
        None = 0,
        User,
        Global,
    }
}
