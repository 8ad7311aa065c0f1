/*
 * Two tests keep a sales order's configuration XML outside the application. The first goes through
 * AxConfigurationServer and the AX 2009 configuration service proxy: it saves, checks the server's
 * dictionary, loads, deletes and loads again. The second uses AxServer with the AX 7 entity
 * metadata and an Ax7DataBridge. Constructing a DynamicServiceContext links that bridge to the
 * identifier and the order, and then two saves must leave one compressed record.
 */
using System.Linq;
using System.Net;
using DynamicsAx;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MSAx.Core.Entities;
using Renlerio.MSAx.Core.Sdk.Ax7;
using Xunit;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// A6: a sales order's configuration XML is stored in AX, read back and deleted through the
    /// configuration web service of the AX replacement.
    /// </summary>
    public class ConfigurationServiceTests
    {
        [Fact]
        public void ConfigurationXmlIsSavedLoadedAndDeleted()
        {
            const string xml = "<configuration><lineitem id=\"1\" seriesid=\"DESKS\" /></configuration>";
            using (var server = new AxConfigurationServer())
            {
                // The port comes from the running server's BaseUri, so the proxy reaches the local
                // replacement rather than a fixed endpoint.
                var identifier = new AxIdentifier(MSAxVersion.Ax2009, "DynamicsAx/Services", "127.0.0.1", server.BaseUri.Port, 8201, false, AxCompanyIdentifier.Unspecified, null);
                using (var proxy = new AxRenlerioConfigurationServiceProxy(identifier, new NetworkCredential("ax", "secret"), MSAxConfigurableType.SalesOrder))
                {
                    Assert.True(proxy.SaveConfigurationXml(MSAxConfigurableType.SalesOrder, "SO-001", xml));
                    // The server key joins the service name, the numeric value of the configurable
                    // type and the order id, for example "RenlerioOrderService/" + type number +
                    // "/SO-001".
                    Assert.Equal(xml, server.Configurations["RenlerioOrderService/" + (int)MSAxConfigurableType.SalesOrder + "/SO-001"]);
                    Assert.Equal(xml, proxy.LoadConfigurationXml(MSAxConfigurableType.SalesOrder, "SO-001"));

                    Assert.True(proxy.DeleteConfiguration(MSAxConfigurableType.SalesOrder, "SO-001"));
                    // Delete removes the entry outright instead of storing an empty value.
                    Assert.Empty(server.Configurations);
                    // A missing configuration loads as null, not as an empty string.
                    Assert.Null(proxy.LoadConfigurationXml(MSAxConfigurableType.SalesOrder, "SO-001"));
                }
            }
        }

        /// <summary>
        /// On AX 7 the data bridge keeps the order's configuration XML in the configuration entity,
        /// compressed when that makes it smaller: the first save creates the record, the next one
        /// updates it.
        /// </summary>
        [Fact]
        public void Ax7KeepsTheConfigurationXmlCompressedPerOrder()
        {
            using (var server = new AxServer(Ax7EntityTests.csdl()))
            {
                var identifier = new AxIdentifier(MSAxVersion.Ax7, string.Empty, "127.0.0.1", server.BaseUri.Port, 8201, false, new AxCompanyIdentifier("usmf"), null);
                var bridge = new Ax7DataBridge((AxEntityIdentifier)null);
                // The context object is not kept. The order id and company checked later depend on
                // this construction tying the bridge to the identifier and entity identifier.
                new DynamicServiceContext(new AxWebIntegratorExtensionBase(), null, identifier, bridge) { EntityIdentifier = new AxEntityIdentifier { Type = MSAxConfigurableType.SalesOrder, Id = "SO-001" } };

                bridge.SaveConfigurationXml("<configuration><lineitem id=\"0\" /></configuration>", SaveType.Add);
                // Forty near-identical line items make the text repetitive, so the compressed form
                // is smaller and is the one stored.
                var xml = "<configuration>" + string.Concat(Enumerable.Range(0, 40).Select(i => $"<lineitem id=\"{i}\" seriesid=\"DESKS\" />")) + "</configuration>";
                bridge.SaveConfigurationXml(xml, SaveType.Update);

                // Single() shows that the Update save replaced the record that the Add save
                // created, rather than adding a second one.
                var stored = server.Records("ExpConfigurations").Single();
                Assert.Equal(new[] { "SO-001", "SalesOrder", "usmf" }, new[] { (string)stored["ConfigId"], (string)stored["ConfigType"], (string)stored["dataAreaId"] });
                Assert.DoesNotContain("lineitem", (string)stored["ConfigXml"]);
                // Reading through the bridge gives back the full uncompressed text of the second
                // save.
                Assert.Equal(xml, bridge.GetConfigXml());
            }
        }
    }
}
