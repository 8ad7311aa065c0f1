using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Typed defines the standard host integrations.
    /// </summary>
    public enum HostIntegrationType
    {
        /// <summary>
        /// Indicates a configuration that does not integrate with an external host/backend.
        /// </summary>
        [XmlEnum("Standard / Custom / None")]
        None,

        /// <summary>
        /// Indicates a configuration that integrates with Microsoft Dynamics CRM.
        /// </summary>
        [XmlEnum("Microsoft Dynamics CRM")]
        MSCrm,

        /// <summary>
        /// Indicates a configuration that integrates with on-premises Microsoft Dynamics Nav.
        /// </summary>
        [XmlEnum("Microsoft Dynamics NAV")]
        MSNav,

        /// <summary>
        /// Indicates a configuration that integrates with on-premises Microsoft Dynamics Ax.
        /// </summary>
        [XmlEnum("Microsoft Dynamics AX")]
        MSAx,

        /// <summary>
        /// Indicates a configuration that integrates with NetSuite.
        /// </summary>
        [XmlEnum("NetSuite")]
        NetSuite,

        /// <summary>
        /// Indicates that the configuration integrates with Salesforce.
        /// </summary>
        [XmlEnum("Salesforce")]
        Salesforce,

        // Upper-case spellings of the members above; XmlIgnore keeps them out of XML serialization.
        [XmlIgnore, XmlEnum("Microsoft Dynamics CRM")]
        MSCRM = MSCrm,
        [XmlIgnore, XmlEnum("Microsoft Dynamics AX")]
        MSAX = MSAx
    }
}
