/*
 * Flags enum of the roles a .NET assembly can have; each role is its own bit, so values combine,
 * and XmlEnum sets each serialized name.
 */
using System;
using System.Xml.Serialization;

namespace Renlerio.MPC.Common.RuntimeExtensibility
{

    [Flags]
    public enum DotNetAssemblyType : short
    {
        [XmlEnum("None")]
        None = 0,
        [XmlEnum("System")]
        System = 1 << 0,
        [XmlEnum("Runtime List")]
        RuntimeListQueryLib = 1 << 1,
        [XmlEnum("Callable")]
        Callable = 1 << 2,
        [XmlEnum("Mapping Provider")]
        MappingProvider = 1 << 3

    }
  

}
