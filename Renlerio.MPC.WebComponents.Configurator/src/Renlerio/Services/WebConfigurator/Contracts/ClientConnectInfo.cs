using System;
using System.Runtime.Serialization;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    /// <summary>
    /// How a service client connects to the integration target: its credentials, and for each target
    /// the details that target needs. The concrete type tells the service which integrator to connect to.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    [KnownType(typeof(UnauthenticatedConnectInfo))]
    [KnownType(typeof(MSCrmClientConnectInfo))]
    [KnownType(typeof(MSNavClientConnectInfo))]
    [KnownType(typeof(MSAxClientConnectInfo))]
    [KnownType(typeof(NetSuiteClientConnectInfo))]
    [KnownType(typeof(SalesforceClientConnectInfo))]
    [KnownType(typeof(D365CommerceClientConnectInfo))]
    public class ClientConnectInfo
    {
        [DataMember]
        public string AuthUserName { get; set; }

        [DataMember]
        public string AuthPassword { get; set; }
    }

    /// <summary>A connection without credentials (only where the site accepts unauthenticated connections).</summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class UnauthenticatedConnectInfo : ClientConnectInfo
    {
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class MSCrmClientConnectInfo : ClientConnectInfo
    {
        [DataMember]
        public string CrmOrganizationName { get; set; }

        [DataMember]
        public Guid CrmUserId { get; set; }

        /// <summary>When given, used instead of the user name and password.</summary>
        [DataMember]
        public string OAuthToken { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class MSNavClientConnectInfo : ClientConnectInfo
    {
        [DataMember]
        public string NavCompanyName { get; set; }

        [DataMember]
        public string OAuthHeader { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class MSAxClientConnectInfo : ClientConnectInfo
    {
        [DataMember]
        public string AxCompanyName { get; set; }

        /// <summary>An AX 7 bearer token; when given, used instead of the user name and password.</summary>
        [DataMember]
        public string OAuthToken { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class NetSuiteClientConnectInfo : ClientConnectInfo
    {
        /// <summary>When given, used instead of the user name and password.</summary>
        [DataMember]
        public string OAuthToken { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class SalesforceClientConnectInfo : ClientConnectInfo
    {
        [DataMember]
        public string SecurityToken { get; set; }

        [DataMember]
        public bool IsSandbox { get; set; }
    }

    /// <summary>Dynamics 365 Commerce: the platform of record builds the connection (IWebIntegratorConnectFactory).</summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class D365CommerceClientConnectInfo : ClientConnectInfo
    {
    }

    /// <summary>
    /// The record that holds the configurations (e.g. a quote or sales order): its entity type and id
    /// in the integration target.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class ConfigHeader
    {
        public ConfigHeader() { }

        public ConfigHeader(string type, string id)
        {
            Type = type;
            Id = id;
        }

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string Id { get; set; }
    }

    internal static class ContractNamespace
    {
        public const string Value = "http://services.renlerio.example";
    }
}
