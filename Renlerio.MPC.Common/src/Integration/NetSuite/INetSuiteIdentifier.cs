/*
 * Read-only, cloneable description of a NetSuite connection. It gives the version, account,
 * consumer, integration and token key and secret pairs, and the configurator URL. It also gives
 * sandbox and beta flags, a role id, and proxy and service network credentials.
 */
using Renlerio.Common.Configuration.Settings;
using System;
using System.Web;
using System.Xml.Serialization;
using Renlerio.MPC.Common.Integration.MSCrm;

namespace Renlerio.MPC.Common.Integration.NetSuite
{
    public interface INetSuiteIdentifier : ICloneable
    {
        NsVersion Version { get; }
        string VersionString { get; }

        string Account { get; }

        string ConsumerKey { get; }
        string SharedSecret { get; }

        string IntegrationKey { get; }
        string IntegrationSecret { get; }

        string TokenKey { get; }
        string TokenSecret { get; }

        string ConfiguratorRootUrl { get; }

        bool IsSandbox { get; }

        bool IsBeta { get; }
        string RoleId { get; }

        System.Net.NetworkCredential ProxyServerCredentials { get; }
        System.Net.NetworkCredential ServiceCredentials { get; }
    }
}
