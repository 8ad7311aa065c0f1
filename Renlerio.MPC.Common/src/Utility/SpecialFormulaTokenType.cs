using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Utility
{
    /// <summary>
    /// Used to specify special meaning in <see cref="FormulaToken"/>.
    /// </summary>
    public enum SpecialFormulaTokenType
    {
        /// <summary>
        /// None is the default; the other members have XmlEnum names, so the XML holds the
        /// descriptive text.
        /// </summary>
        None,
        /// <remarks>
        /// Used to setup a Table Object in the FormulaToken.
        /// </remarks>
        [XmlEnum("Database object: List")]
        ListTableName,
        /// <remarks>
        /// Used to setup a Table Object in the FormulaToken.
        /// </remarks>
        [XmlEnum("Database object: Lookup Table")]
        LookupTableName,
        [XmlIgnore]
        List = ListTableName,
        [XmlIgnore]
        /// <remarks> Shorter names of the two table tokens. </remarks>
        Lookup = LookupTableName
    }
}
