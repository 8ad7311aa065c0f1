using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Integration.MSCrm.Configuration
{
    /// <summary>
    /// The &lt;crmOrganizationSettings&gt; block of the CRM settings: the organization a multi-tenant
    /// site works against.
    /// </summary>
    [XmlRoot("crmOrganizationSettings")]
    public sealed class CrmOrganizationSettings
    {
        /// <summary> The organization's unique name as it appears in its URLs. </summary>
        [XmlElement("urlName")]
        public string UrlName { get; set; }
    }
}
