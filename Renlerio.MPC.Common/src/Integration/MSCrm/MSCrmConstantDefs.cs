/*
 * Contracts and enums describing a CRM connection. ICrmIdentifier carries the version, service
 * URLs, online and internet-facing flags, auth mode, organization and proxy credentials, and is
 * federated and cloneable. ICrmConfiguratorIdentifier adds a configurator URL. The enums list CRM
 * versions with XML texts, auth modes, and two sets of URL kinds.
 */
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Common.Integration.MSCrm.Configuration;
using System.Xml.Serialization;

namespace Renlerio.MPC.Common.Integration.MSCrm
{
    public interface ICrmConfiguratorIdentifier : ICrmIdentifier
    {
        string ConfiguratorUrl { get; }
    }

    public interface ICrmIdentifier : Core.Network.Security.IAuthFederatedServiceIdentifier, System.ICloneable
    {
        MSCrmVersion CrmVersion { get; }
        string CrmVersionString { get; }

        string CrmWebUrl { get; }
        string CrmServiceUrl { get; }
        string CrmServicePath { get; }

        string CrmGlobalDiscoveryServiceUrl { get; }
        string CrmDiscoveryServiceUrl { get; }

        string CrmMetadataServiceUrl { get; }

        string CrmWebApiUrl { get; }

        bool IsCrmOnline { get; }
        bool IsInternetFacing { get; }

        MSCrmAuthMode CrmAuthMode { get; }

        string OrganizationName { get; }
        System.Guid OrganizationId { get; }

        System.Net.NetworkCredential ProxyServerCredentials { get; }
    }

    /// <summary>
    /// Values run from None 0 to CrmPreview 6 in declaration order. Unknown and Default are
    /// XmlIgnore aliases of 0 whose XML text is None.
    /// </summary>
    public enum MSCrmVersion
    {
        [XmlEnum( "None" )]
        None = 0,
        [XmlEnum( "CRM 5.0" )]
        Crm50,
        [XmlEnum( "CRM 6.0" )]
        Crm60,
        [XmlEnum( "CRM 7.0" )]
        Crm70,
        [XmlEnum( "CRM 8.0" )]
        Crm80,
        [XmlEnum( "CRM 9.0" )]
        Crm90,
        [XmlEnum( "CRM Preview" )]
        CrmPreview,
        [XmlIgnore, XmlEnum( "None" )]
        Unknown = None,
        [XmlIgnore, XmlEnum( "None" )]
        Default = None
    }

    public enum MSCrmAuthMode
    {
        OnPremise,
        Online,
        IFD,
        /// <summary>
        /// ActiveDirectory is another name for OnPremise, value 0, which is also the enum's
        /// default.
        /// </summary>
        ActiveDirectory = OnPremise
    }

    public enum IdentifierPathUrl
    {
        Crm,
        CrmWeb,
        CrmService,
        Configurator
    }

    public enum IdentifierSvcUrl2
    {
        CrmService,
        CrmMetadata,
        CrmWebApi
    }
}
