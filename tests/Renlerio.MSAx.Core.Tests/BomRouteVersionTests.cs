using System.Linq;
using System.Net;
using DynamicsAx;
using Newtonsoft.Json.Linq;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MSAx.Core.Entities;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MSAx.Core.Sdk.Ax7;
using Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions;
using Renlerio.MSAx.Core.Workers;
using Xunit;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// A3: a saved configuration of a desk with legs and an assembly step becomes a configuration
    /// id, a BOM version and a route version in AX 7, created for the desk item and activated; the
    /// desk's BomRoute type records both as references of its configuration, and the order line
    /// takes their ids. The line belongs to no series, so no property mappings are
    /// read from the configurator database (SQL Server is not here).
    /// </summary>
    public class BomRouteVersionTests
    {
        const string Config = @"<configuration><lineitem id=""0"" seriesid="""" modelid=""STD"">
  <category id=""DESK"" usage=""L""><option id=""DESK-100"" rid=""r1"" runtimeId=""1""><description>Desk</description><property id=""ERP_ConfigType"">BomRoute</property><quantity>1</quantity></option></category>
  <category id=""LEGS"" usage=""M"" assy=""DESK"" bomseq=""10""><option id=""LEG-01"" rid=""r2"" runtimeId=""2""><description>Oak leg</description><quantity>4</quantity></option></category>
  <category id=""STEPS"" usage=""O"" assy=""DESK"" bomseq=""20""><option id=""ASSEMBLE"" rid=""r3"" runtimeId=""3""><description>Assemble</description><quantity>1</quantity></option></category>
</lineitem></configuration>";

        /// <summary>
        /// The context the integrator factory gives the AX integrator inside a web request, with the
        /// message channels the worker reports its steps on.
        /// </summary>
        internal static WebIntegratorExecutionContext executionContext()
        {
            var context = new WebIntegratorExecutionContext();
            typeof(WebIntegratorExecutionContext).GetProperty(nameof(context.MessageChannels)).SetValue(context, new WebIntegratorMessageChannels("Integration"));
            return context;
        }

        [Fact]
        public void ConfigurationBecomesBomAndRouteVersions()
        {
            using (var server = new AxServer(Ax7EntityTests.csdl()))
            {
                var identifier = new AxIdentifier(MSAxVersion.Ax7, string.Empty, "127.0.0.1", server.BaseUri.Port, 8201, false, new AxCompanyIdentifier("usmf"), null);
                var context = new DynamicServiceContext(new AxWebIntegratorExtensionBase(), executionContext(), identifier, new Ax7DataBridge((AxEntityIdentifier)null));
                server.Add("ExpSalesOrderLines", new JObject { ["dataAreaId"] = "usmf", ["RecordId"] = "1", ["SalesOrderNumber"] = "SO-1", ["Exp_recordid"] = "r1", ["Exp_nestedlinenumber"] = "001" });
                context.ExistingLines = new Ax7DynamicODataProxy(identifier, new NetworkCredential(), DynamicProxyBindingType.BasicHttp, null).GetEntities(MSAxConfigurableType.SalesOrderLine, new[] { "SO-1" }).ToList();
                var worker = new SalesLineBomRouteWorker(context);

                worker.PrepareAssembliesFromConfigXml(Config);
                worker.Create(false);

                var line = context.ExistingLines.Single();
                var bomVersion = server.Records("ExpBomVersions").Single();
                Assert.Equal(new[] { (string)server.Records("ExpBomHeaders").Single()["BOMId"], "DESK-100", "Yes" }, new[] { (string)bomVersion["BOMId"], (string)bomVersion["ManufacturedItemNumber"], (string)bomVersion["IsActive"] });
                var bomLine = server.Records("BillOfMaterialsLines").Single();
                Assert.Equal(new object[] { (string)bomVersion["BOMId"], "LEG-01", 4m }, new object[] { (string)bomLine["BOMId"], (string)bomLine["ItemNumber"], (decimal)bomLine["Quantity"] });
                var routeVersion = server.Records("ExpRouteVersions").Single();
                Assert.Equal(new[] { (string)server.Records("ExpRouteHeaders").Single()["RouteId"], "DESK-100", "Yes" }, new[] { (string)routeVersion["RouteId"], (string)routeVersion["ItemNumber"], (string)routeVersion["IsActive"] });
                Assert.Single(server.Records("ExpRouteRouteOperations"));
                Assert.Equal(new[] { (string)bomVersion["BOMId"], (string)routeVersion["RouteId"] }.OrderBy(v => v), server.Records("ExpBomConfigurations").Select(r => (string)r["RefRecId"]).OrderBy(v => v));
                Assert.Equal(new[] { bomVersion["BOMId"], routeVersion["RouteId"], server.Records("ExpConfigDimensions").Single()["Name"] }.Select(v => (string)v), new[] { "BOMId", "RouteId", "ProductConfigurationId" }.Select(p => (string)line.GetValue(p)));
            }
        }
    }
}
