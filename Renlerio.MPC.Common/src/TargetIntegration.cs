/*
 * Host integrations a setting applies to. All is 0, so each other member is one higher than its
 * HostIntegrationType namesake, even though their XML names match.
 */
using System.Xml.Serialization;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Identifies the host integrations a setting applies to.
    /// </summary>
    public enum TargetIntegration
    {
        [XmlEnum("All Integrations")]
        All = 0,

        [XmlEnum("Standard / Custom / None")]
        None,

        [XmlEnum("Microsoft Dynamics CRM")]
        MSCrm,

        [XmlEnum("Microsoft Dynamics NAV")]
        MSNav,

        [XmlEnum("Microsoft Dynamics AX")]
        MSAx,

        [XmlEnum("NetSuite")]
        NetSuite,

        [XmlEnum("Salesforce")]
        Salesforce,
    }
}
