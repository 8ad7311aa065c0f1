/*
 * Enums for the AX version, with XML texts and aliases, for the object types whose field names can
 * be mapped, and for an object type that holds only None.
 */
namespace Renlerio.MPC.Common.Integration.MSAx
{
    /// <summary>
    /// Values run None 0, Ax2009 1, Ax2012 2, Ax7 3, so declaration order is numeric order.
    /// </summary>
    public enum MSAxVersion
    {
        [System.Xml.Serialization.XmlEnum("None")]
        None = 0,
        [System.Xml.Serialization.XmlEnum("AX 2009")]
        Ax2009,
        [System.Xml.Serialization.XmlEnum("AX 2012")]
        Ax2012,
        [System.Xml.Serialization.XmlEnum("AX 7")]
        Ax7,
        // Other names of the versions above; XmlIgnore keeps them out of XML serialization.
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("AX 7")] D365 = Ax7,
        [System.Xml.Serialization.XmlIgnore, System.Xml.Serialization.XmlEnum("None")] AxUnknown = None
    }

    public enum MSAxMappableObjectType
    {
        Unknown,
        SalesOrder,
        SalesOrderLines,
        SalesQuotation,
        SalesQuotationLines,
        Product,
        ItemUnitOfMeasure
    }

    public enum MSAxObjectType
    {
        /// <summary>
        /// None is -1, so default(MSAxObjectType) is 0, which names no member.
        /// </summary>
        None = -1,
    }
}
