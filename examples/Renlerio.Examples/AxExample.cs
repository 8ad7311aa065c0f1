using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DynamicsAx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MSAx.Core;
using Renlerio.MSAx.Core.Entities;
using Renlerio.MSAx.Core.Sdk;
using Renlerio.MSAx.Core.Sdk.Ax7;
using Renlerio.MSAx.Core.Workers;

namespace Renlerio.Examples
{
    /// <summary>
    /// ax CONFIG.xml [ORDER-NO]: job A3 - turns the file's saved configuration into a configuration id and BOM and
    /// route versions through 005's SalesLineBomRouteWorker, against the AX 7 replacement (stubs/DynamicsAx) started
    /// on loopback with the entity sets of ax-metadata.xml beside the file; the order line is the one of the
    /// configuration's first option. Prints what AX holds afterwards.
    /// </summary>
    public static class AxExample
    {
        public static int Run(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: ax CONFIG.xml [ORDER-NO]");
                return 2;
            }
            var xml = File.ReadAllText(args[0]);
            var orderNo = args.Length > 1 ? args[1] : "SO-001";
            using (var server = new AxServer(File.ReadAllText(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), "ax-metadata.xml"))))
            {
                var identifier = new AxIdentifier(MSAxVersion.Ax7, string.Empty, "127.0.0.1", server.BaseUri.Port, 8201, false, new AxCompanyIdentifier("usmf"), null);
                // The context the integrator factory gives the AX integrator in a web request, with its message channels.
                var execution = new WebIntegratorExecutionContext();
                typeof(WebIntegratorExecutionContext).GetProperty(nameof(execution.MessageChannels)).SetValue(execution, new WebIntegratorMessageChannels("Integration"));
                var context = new DynamicServiceContext(new AxWebIntegratorExtensionBase(), execution, identifier, new Ax7DataBridge((AxEntityIdentifier)null));
                var recordId = (string)XDocument.Parse(xml).Descendants("option").First().Attribute("rid");
                server.Add("ExpSalesOrderLines", new JObject { ["dataAreaId"] = "usmf", ["RecordId"] = "1", ["SalesOrderNumber"] = orderNo, ["Exp_recordid"] = recordId, ["Exp_nestedlinenumber"] = "001" });
                context.ExistingLines = AxProxiesManager.GetEntities(context, MSAxConfigurableType.SalesOrderLine, new[] { orderNo }).ToList();
                var worker = new SalesLineBomRouteWorker(context);
                worker.PrepareAssembliesFromConfigXml(xml);
                worker.Create(false);

                var line = context.ExistingLines.Single();
                Console.WriteLine($"{orderNo} line {recordId}: configuration {line.GetValue("ProductConfigurationId")}, BOM {line.GetValue("BOMId")}, route {line.GetValue("RouteId")}");
                foreach (var set in new[] { "ExpConfigDimensions", "ExpEcoResProductMasterConfigurations", "ExpEcoResProductVariants", "ExpBomVersions", "BillOfMaterialsLines", "ExpRouteVersions", "ExpRouteRouteOperations", "ExpBomConfigurations" })
                {
                    foreach (var record in server.Records(set))
                    {
                        Console.WriteLine(set + ": " + record.ToString(Formatting.None));
                    }
                }
                return server.Records("ExpBomVersions").Count > 0 ? 0 : 1;
            }
        }
    }
}
