using System;
using System.Xml.Serialization;

namespace Renlerio.MPC.Common
{
    /// <summary> Flags. </summary>
    [Flags]
    public enum ConfigPropertyDataType
    {
        None = 0,
        Number = 1,
        Boolean = 2,
        Text = 4,

        /// <summary>
        /// -1 sets every bit, so All contains every flag, including any added later.
        /// </summary>
        All = -1,
        String = Text,
        /// <summary>No filter on the data type (the table designer's names for All).</summary>
        [XmlEnum("All")] Any = All,
        [XmlEnum("All")] NotSet = All,
        Unknown = None
    }
}
