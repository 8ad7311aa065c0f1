/*
 * Defines the NetSuite configuration option enums. Only WebServiceAuthType sets explicit numbers
 * and XML text, so its serialized settings depend on those strings and values rather than on
 * member names.
 */
namespace Renlerio.MPC.Common.Integration.NetSuite.Configuration
{
    using System.Xml.Serialization;

    public enum CreateDefaultAssembliesBehavior
    {
        OnCreate,
        Always,
        Disabled,
    }

    public enum RouteCreateBehavior
    {
        Default,
        Disabled,
        OnCreate,
        Always,
    }

    public enum WebServiceAuthType
    {
        /// <summary>
        /// XmlSerializer reads and writes this text, spaces included, instead of the member name,
        /// so a member can be renamed without breaking stored XML but the text cannot change.
        /// </summary>
        [XmlEnum("Service Credentials")]
        ServiceCredentials = 0,
        [XmlEnum("User OAuth")]
        UserOAuth = 1,
        [XmlEnum("Token Based Authentication")]
        TokenBasedAuth = 2,
        [XmlEnum("Single Sign-On")]
        SingleSignOn = 3,
        [XmlEnum("Partner")]
        Partner = 4,
        /// <summary> Older name of <see cref="ServiceCredentials"/>: the passport carries the service e-mail and password. </summary>
        [XmlIgnore, XmlEnum("Service Credentials")]
        Email = ServiceCredentials,
    }

     public enum WorkorderBehavior
    {
        Clear,
        Append,
    }
}
