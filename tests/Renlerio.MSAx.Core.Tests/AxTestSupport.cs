using System;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Core.Network;
using Renlerio.MPC.Common.Integration.MSAx.Configuration;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// Where the AX replacement listens, in the shape the proxies ask for service addresses.
    /// </summary>
    public sealed class LoopbackIdentifier : IServiceIdentifier
    {
        private readonly Uri _root;

        public LoopbackIdentifier(Uri root)
        {
            _root = root;
            WebServiceServer = root.Host;
            WebServicePort = root.Port;
        }

        public string ServerInstance { get; set; }
        public string WebServiceServer { get; set; }
        public int WebServicePort { get; set; }
        public bool IsWebServiceSSLEnabled { get; set; }
        public ProxyCredential ProxyCredential { get; set; }
        public bool IsEmpty => false;
        public string GetRootWebServiceUrl() => _root.AbsoluteUri.TrimEnd('/');
        public string GetWebServiceUrl(string webServiceName) => GetRootWebServiceUrl() + "/" + webServiceName;
        public object Clone() => new LoopbackIdentifier(_root);
    }

    public static class AxMetadata
    {
        /// <summary>
        /// A few entity sets of the AX 7 data service, as its $metadata describes them.
        /// </summary>
        public const string Csdl = @"<?xml version=""1.0"" encoding=""utf-8""?>
<edmx:Edmx Version=""4.0"" xmlns:edmx=""http://docs.oasis-open.org/odata/ns/edmx"">
  <edmx:DataServices>
    <Schema Namespace=""Microsoft.Dynamics.DataEntities"" xmlns=""http://docs.oasis-open.org/odata/ns/edm"">
      <EntityType Name=""Customer"">
        <Key><PropertyRef Name=""dataAreaId"" /><PropertyRef Name=""CustomerAccount"" /></Key>
        <Property Name=""dataAreaId"" Type=""Edm.String"" Nullable=""false"" />
        <Property Name=""CustomerAccount"" Type=""Edm.String"" Nullable=""false"" />
        <Property Name=""OrganizationName"" Type=""Edm.String"" />
        <Property Name=""CreditLimit"" Type=""Edm.Decimal"" Nullable=""false"" />
      </EntityType>
      <EntityType Name=""ExpBomVersion"">
        <Key><PropertyRef Name=""dataAreaId"" /><PropertyRef Name=""BOMId"" /><PropertyRef Name=""ItemNumber"" /></Key>
        <Property Name=""dataAreaId"" Type=""Edm.String"" Nullable=""false"" />
        <Property Name=""BOMId"" Type=""Edm.String"" Nullable=""false"" />
        <Property Name=""ItemNumber"" Type=""Edm.String"" Nullable=""false"" />
        <Property Name=""ProductConfigurationId"" Type=""Edm.String"" />
        <Property Name=""IsActive"" Type=""Microsoft.Dynamics.DataEntities.NoYes"" />
        <Property Name=""ValidFromDate"" Type=""Edm.DateTimeOffset"" Nullable=""false"" />
      </EntityType>
      <EnumType Name=""NoYes""><Member Name=""No"" Value=""0"" /><Member Name=""Yes"" Value=""1"" /></EnumType>
      <EntityContainer Name=""Resources"">
        <EntitySet Name=""Customers"" EntityType=""Microsoft.Dynamics.DataEntities.Customer"" />
        <EntitySet Name=""ExpBomVersions"" EntityType=""Microsoft.Dynamics.DataEntities.ExpBomVersion"" />
      </EntityContainer>
    </Schema>
  </edmx:DataServices>
</edmx:Edmx>";
    }

    /// <summary>
    /// The AX settings log while their section is parsed, and logging reads the shared and
    /// configurator settings; Mono cannot read those from inside the AX section's handler (the AX
    /// section then comes back empty). So when the test assembly loads, before any test, one line
    /// is logged and then the AX settings are read.
    /// </summary>
    internal static class AxSettingsOrder
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void LogFirst()
        {
            Log.WriteDiagIf(LogVerbosity.Verbose, () => "AX job tests", "AX job tests");
            AxSettings.GetCompanySettings(string.Empty);
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The attribute the compiler looks for to run a method when the module loads; net48 lacks it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
