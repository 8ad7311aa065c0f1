/*
 * Calls the AX 2009 query service over SOAP on loopback in two ways. One is the compiled
 * service-reference client ExpQueryServiceClient; the other is a proxy that DynamicProxyBase
 * generates at run time from the service's WSDL. CompanyProxy hooks compilation to add a Companies
 * method to the generated client, so the result can be used through ICompanyClient.
 * Ax2009QueryServer holds the companies, configuration ids and BOM versions that the calls read
 * and change.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using DynamicsAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MSAx.Core.Ax2009ExpQueryService;
using Xunit;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// What a definition makes the generated query service client offer.
    /// </summary>
    public interface ICompanyClient : ICommunicationObject, IDisposable
    {
        /// <summary>
        /// The split form of getCompanies; its body is the snippet that CompanyProxy adds before
        /// compilation.
        /// </summary>
        string[] Companies();
    }

    /// <summary>
    /// A WCF proxy generated from the service's WSDL, made the way Ax2009DynamicProxy makes its
    /// own: the client class gets the interface and an extension method before compilation.
    /// </summary>
    public sealed class CompanyProxy : DynamicProxyBase<ICompanyClient>
    {
        /// <summary>
        /// Adds this test assembly to the generated code's references, so the generated client can
        /// refer to ICompanyClient declared here.
        /// </summary>
        public CompanyProxy(LoopbackIdentifier identifier) : base(identifier, null, DynamicProxyBindingType.BasicHttp)
        {
            _includeAssemblies.Add(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// The generated client class to expose, the generated assembly's name, and the service
        /// path appended to the identifier's base URI.
        /// </summary>
        protected override List<string> ClientTypeNames => new List<string> { "ExpQueryServiceClient" };
        protected override string DynamicProxyAssemblyName => "DynamicAx2009";
        protected override string ServiceName => "DynamicsAx/Services/expqueryservice.svc";
        protected override DynamicServiceType ServiceType => DynamicServiceType.WCF;

        protected override void OnBeforeCodeCompilation(object sender, BeforeCodeCompilationEventArgs e)
        {
            var method = new CodeMemberMethod { Name = "Companies", ReturnType = new CodeTypeReference(typeof(string[])), Attributes = MemberAttributes.Public };
            // Splits the pipe-separated string from getCompanies, dropping empty pieces so a
            // trailing separator adds no blank company.
            method.Statements.Add(new CodeSnippetExpression(@"return getCompanies().Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries)"));
            e.CodeCompileUnit.AddMethod(method, "ExpQueryServiceClient");
            // Base handling runs last, on a unit that already contains Companies.
            base.OnBeforeCodeCompilation(sender, e);
        }
    }

    /// <summary>
    /// A3/A6 on AX 2009 through the service reference's client, and A2's run-time WCF proxy, against
    /// the AX 2009 query service of the replacement.
    /// </summary>
    public class WcfProxyTests
    {
        [Fact]
        public void ServiceReferenceClientNumbersConfigurationsAndActivatesBomVersions()
        {
            using (var server = new Ax2009QueryServer("dat", "usmf"))
            {
                // BOM-1 starts active for CHAIR in configuration C1; BOM-2, record 12, starts
                // inactive.
                server.BomVersions.Add(new BomVersionRecord { RecId = 11, BomId = "BOM-1", ItemId = "CHAIR", ConfigId = "C1", Active = true });
                server.BomVersions.Add(new BomVersionRecord { RecId = 12, BomId = "BOM-2", ItemId = "CHAIR", ConfigId = "C1" });
                using (var client = new ExpQueryServiceClient(new BasicHttpBinding(), new EndpointAddress(server.ServiceUri)))
                {
                    Assert.Equal("dat|usmf", client.getCompanies());
                    // An empty id makes the service create one with a CFG- prefix. A given id is
                    // returned unchanged, and both are stored in call order.
                    var id = client.CreateConfigIfNotExist("");
                    Assert.StartsWith("CFG-", id);
                    Assert.Equal("KEEP-1", client.CreateConfigIfNotExist("KEEP-1"));
                    Assert.Equal(new[] { id, "KEEP-1" }, server.ConfigIds);

                    Assert.Equal("BOM-1", client.getActiveBomVersionForItem(null, "dat", "C1", "CHAIR", null, null));
                    // Activating record 12 moves the active version for CHAIR in C1 to BOM-2.
                    client.activateBomVersion(12);
                    Assert.Equal("BOM-2", client.getActiveBomVersionForItem(null, "dat", "C1", "CHAIR", null, null));
                    // An unknown configuration gives an empty string, not null or a fault.
                    Assert.Equal(string.Empty, client.getActiveBomVersionForItem(null, "dat", "C2", "CHAIR", null, null));
                    // An unknown record id comes back as a SOAP fault.
                    Assert.Throws<System.ServiceModel.FaultException>(() => client.activateBomVersion(99));
                }
            }
        }

        [Fact]
        public void ProxyGeneratedFromTheWsdlCallsTheService()
        {
            using (var server = new Ax2009QueryServer("dat", "usmf"))
            {
                // Only the scheme, host and port are kept; the proxy appends ServiceName itself.
                var identifier = new LoopbackIdentifier(new Uri(server.ServiceUri.GetLeftPart(UriPartial.Authority)));
                using (var client = new CompanyProxy(identifier).GetProxy("ExpQueryServiceClient"))
                {
                    // Companies splits "dat|usmf" into two entries.
                    Assert.Equal(new[] { "dat", "usmf" }, client.Companies());
                }
            }
        }
    }
}
