using System;
using System.Xml.Serialization;

namespace Renlerio.MPC.Common
{
    /// <summary> Flags.
    ///  </summary>
    [Flags]
    public enum ConfigPropertySourceType
    {
        None = 0x0,
        Constant = 0x1,
        Formula = 0x2,
        Input = 0x4,
        List = 0x8,
        Lookup = 0x0010,
        Match = 0x0020,
        Range = 0x0040,
        Field = 0x0080,
        Query = 0x0100,
        System = 0x0200,
        /// <summary>
        /// BuiltIn is 0x3FF, the ten flags below 0x400; the Special flags are deliberately outside
        /// it.
        /// </summary>
        BuiltIn = Constant | Formula | Input | List | Lookup | Match | Range | Field | Query | System,
        Special_Mpc = 0x0400,
        Special_Context = 0x0800,
        [XmlEnum("Special_Context")] Context = Special_Context,

        /// <summary>
        /// The table designer's names for a property's stored source: a list value, a formula
        /// (scalar, or text wrapped over lines), and the empty system/context sources. The aliases
        /// keep the stored text (ToStringValue) of the members they stand for.
        /// </summary>
        [XmlEnum("List")] List_Value = List,
        [XmlEnum("Formula")] Formula_Scalar = Formula,
        Formula_LineWrap = Formula | 0x1000,
        [XmlEnum("System")] System_EmptyValue = System,
        [XmlEnum("Special_Context")] Context_EmptyValue = Special_Context,

        All = -1,
        /// <summary>No filter on the source (the table designer's names for All).</summary>
        [XmlEnum("All")] Any = All,
        [XmlEnum("All")] NotSet = All
    }
}
