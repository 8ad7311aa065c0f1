using System.Linq;
using System.Xml.Linq;
using DynamicsAx;
using Newtonsoft.Json.Linq;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Sdk.ConfigModel.IO;
using Renlerio.MSAx.Core.Sdk;
using Renlerio.MSAx.Core.Workers;
using Xunit;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// A3: a saved configuration of a desk with a frame of legs and an assembly step, as 001's
    /// writer stores it (runtimeId only where it differs from the option id, rid only on the
    /// line-item option), becomes configuration ids and activated BOM versions for the desk and
    /// its frame and a route version for the desk in AX 7; the desk's BomRoute type records its
    /// BOM and route as references of its configuration, and the order line takes their ids.
    /// </summary>
    public class BomRouteVersionTests
    {
        const string Saved = @"<mpcconfiguration seriesid=""DESKS"" modelid=""STD""><lineitem id=""0"" seriesid=""DESKS"" modelid=""STD"">
  <category id=""DESK"" usage=""L""><option id=""DESK-100"" rid=""r1""><description>Desk</description><property id=""ERP_ConfigType"">BomRoute</property><quantity>1</quantity></option></category>
  <category id=""FRAME"" usage=""A"" assy=""DESK"" bomseq=""5""><option id=""FRAME-01""><description>Frame</description><quantity>1</quantity></option></category>
  <category id=""LEGS"" usage=""M"" assy=""FRAME"" bomseq=""10""><option id=""LEG-01""><description>Oak leg</description><quantity>4</quantity></option></category>
  <category id=""STEPS"" usage=""O"" assy=""DESK"" bomseq=""20""><option id=""ASSEMBLE""><description>Assemble</description><quantity>1</quantity></option></category>
</lineitem></mpcconfiguration>";

        const string Table = @"<lineitem id=""1"" seriesid=""DESKS"" modelid=""STD"">
  <category id=""TABLE"" usage=""L""><option id=""TABLE-200"" rid=""r2""><description>Table</description><property id=""ERP_ConfigType"">BomRoute</property><quantity>1</quantity></option></category>
  <category id=""TOPS"" usage=""M"" assy=""TABLE"" bomseq=""10""><option id=""TOP-01""><description>Top</description><quantity>1</quantity></option></category>
  <category id=""STEPS"" usage=""O"" assy=""TABLE"" bomseq=""20""><option id=""ASSEMBLE""><description>Assemble</description><quantity>1</quantity></option></category>
</lineitem>";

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
                var context = Ax7EntityTests.ax7Context(server);
                server.Add("ExpSalesOrderLines", new JObject { ["dataAreaId"] = "usmf", ["InventoryLotId"] = "LOT-1", ["SalesOrderNumber"] = "SO-1", ["Exp_recordid"] = "r1", ["Exp_nestedlinenumber"] = "001" });
                context.ExistingLines = AxProxiesManager.GetEntities(context, MSAxConfigurableType.SalesOrderLine, new[] { "SO-1" }).ToList();
                // 001's writer requires a series; the line is then taken out of it, as the mappings
                // of a series are read from SQL Server.
                var config = XDocument.Parse(ConfigurationWriterFactory.Write(ConfigurationReaderFactory.Read(Saved), WriteConfigurationFlags.FullConfigurationDocument | WriteConfigurationFlags.GenerateRids));
                config.Descendants("lineitem").Attributes("seriesid").Single().Value = string.Empty;
                var worker = new SalesLineBomRouteWorker(context);

                worker.PrepareAssembliesFromConfigXml(config.ToString());
                worker.Create(false);

                var line = context.ExistingLines.Single();
                var bomItems = server.Records("ExpBomVersions").ToDictionary(v => (string)v["BOMId"], v => (string)v["ManufacturedItemNumber"]);
                Assert.Equal(new[] { "DESK-100 FRAME-01 1", "FRAME-01 LEG-01 4" }, server.Records("BillOfMaterialsLines").Select(l => $"{bomItems[(string)l["BOMId"]]} {l["ItemNumber"]} {(int)l["Quantity"]}"));
                Assert.All(server.Records("ExpBomVersions"), v => Assert.Equal("Yes", (string)v["IsActive"]));
                var bomVersion = server.Records("ExpBomVersions").Single(v => (string)v["ManufacturedItemNumber"] == "DESK-100");
                var routeVersion = server.Records("ExpRouteVersions").Single();
                Assert.Equal(new[] { (string)server.Records("ExpRouteHeaders").Single()["RouteId"], "DESK-100", "Yes" }, new[] { (string)routeVersion["RouteId"], (string)routeVersion["ItemNumber"], (string)routeVersion["IsActive"] });
                Assert.Single(server.Records("ExpRouteRouteOperations"));
                Assert.Equal(new[] { (string)bomVersion["BOMId"], (string)routeVersion["RouteId"] }.OrderBy(v => v), server.Records("ExpBomConfigurations").Select(r => (string)r["RefRecId"]).OrderBy(v => v));
                Assert.Equal(new[] { bomVersion["BOMId"], routeVersion["RouteId"], server.Records("ExpConfigDimensions").First()["Name"] }.Select(v => (string)v), new[] { "BOMId", "RouteId", "ProductConfigurationId" }.Select(p => (string)line.GetValue(p)));
            }
        }

        [Fact]
        public void EachLineItemGetsItsOwnBomAndRoute()
        {
            using (var server = new AxServer(Ax7EntityTests.csdl()))
            {
                var context = Ax7EntityTests.ax7Context(server);
                server.Add("ExpSalesOrderLines", new JObject { ["dataAreaId"] = "usmf", ["InventoryLotId"] = "LOT-1", ["SalesOrderNumber"] = "SO-1", ["Exp_recordid"] = "r1", ["Exp_nestedlinenumber"] = "001" });
                server.Add("ExpSalesOrderLines", new JObject { ["dataAreaId"] = "usmf", ["InventoryLotId"] = "LOT-2", ["SalesOrderNumber"] = "SO-1", ["Exp_recordid"] = "r2", ["Exp_nestedlinenumber"] = "002" });
                context.ExistingLines = AxProxiesManager.GetEntities(context, MSAxConfigurableType.SalesOrderLine, new[] { "SO-1" }).ToList();
                // Written by hand: 001's reader reads one line item into a configuration. No series, as above.
                var config = Saved.Replace("</mpcconfiguration>", Table + "</mpcconfiguration>").Replace(@"seriesid=""DESKS""", @"seriesid=""""");
                var worker = new SalesLineBomRouteWorker(context);

                worker.PrepareAssembliesFromConfigXml(config);
                worker.Create(false);

                var boms = server.Records("ExpBomVersions").ToDictionary(v => (string)v["ManufacturedItemNumber"], v => (string)v["BOMId"]);
                var routes = server.Records("ExpRouteVersions").ToDictionary(v => (string)v["ItemNumber"], v => (string)v["RouteId"]);
                Assert.Equal(new[] { $"r1 {boms["DESK-100"]} {routes["DESK-100"]}", $"r2 {boms["TABLE-200"]} {routes["TABLE-200"]}" }, context.ExistingLines.Select(l => $"{l.GetValue("Exp_recordid")} {l.GetValue("BOMId")} {l.GetValue("RouteId")}"));
                Assert.Equal(2, context.ExistingLines.Select(l => (string)l.GetValue("ProductConfigurationId")).Where(id => !string.IsNullOrEmpty(id)).Distinct().Count());
            }
        }
    }
}
