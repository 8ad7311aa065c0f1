/*
 * Drives the sales-line writer against an in-process AX 7 OData server and checks what ends up in
 * its entity sets. Each write-back test follows the same steps. It builds a context with
 * ax7Context, sets the target document's identifier and save details, and loads that document's
 * existing lines. It then parses a one-line-item configuration and runs
 * SalesLineWorker.UpdateAxSalesLines, followed by AxProxiesManager.UpdateEntities on each line's
 * UsedLine. The worker only prepares the lines; UpdateEntities is the call that sends them to the
 * server. The remaining tests call the line-number utilities, the self-link parser and the note
 * parser directly on values built in place.
 */
using System.Collections.Generic;
using System.Linq;
using DynamicsAx;
using Newtonsoft.Json.Linq;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MSAx.Core.Config;
using Renlerio.MSAx.Core.Entities;
using Renlerio.MSAx.Core.Sdk;
using Renlerio.MSAx.Core.Workers;
using Xunit;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// A5: the sales-line write-back on AX 7: the configuration's line options become order lines
    /// (an existing line updated, a new one created, a suppressed category left out) and the
    /// order's customer is read; new lines are numbered between the ones AX already has and a
    /// written line's key is read back from its self link.
    /// </summary>
    public class SalesLineNumberingTests
    {
        /// <summary>
        /// The save details the configurator hands the integrator. 001's SaveContext reads the
        /// series' categories from SQL Server, which is not here, so this one is told them.
        /// </summary>
        private sealed class Save : ISaveContext
        {
            /// <summary>
            /// Category ids whose options must not become sales lines; only IsSuppressSalesLineCat
            /// reads them.
            /// </summary>
            private readonly string[] _suppressed;
            /// <summary>
            /// With no arguments nothing is suppressed, because Contains on an empty array is
            /// false.
            /// </summary>
            public Save(params string[] suppressedCategories) { _suppressed = suppressedCategories; }
            /// <summary>
            /// The other members are constants: an update of an existing configuration for line
            /// item 0 in the empty series, with no direct-price or zero/negative-quantity
            /// categories.
            /// </summary>
            public SaveType SaveType => SaveType.Update;
            public int LineItemId => 0;
            public string SeriesId => string.Empty;
            public bool IsNewConfiguration => false;
            public IEnumerable<string> AllSeriesIds => new[] { SeriesId };
            public bool IsDirectPriceCat(string seriesId, string catId) => false;
            public bool IsZeroNegQtyCat(string seriesId, string catId) => false;
            /// <summary>
            /// Ignores the series id, so a listed category is suppressed in every series.
            /// </summary>
            public bool IsSuppressSalesLineCat(string seriesId, string catId) => _suppressed.Contains(catId);
        }

        [Fact]
        public void OrderLinesAreWrittenBackAndTheOrdersCustomerRead()
        {
            // The DESK option has record id r1, the same as the existing order line, so the assert
            // expects that line to go from quantity 1 to 2 rather than gain a second DESK line.
            // LAMP has no line yet, and FEES is suppressed through Save.
            const string xml = @"<configuration><lineitem id=""0"" seriesid="""" modelid=""STD"">
  <category id=""LAMP"" usage=""L""><option id=""LAMP-01"" rid=""r2""><quantity>1</quantity></option></category>
  <category id=""DESK"" usage=""L""><option id=""DESK-100"" rid=""r1""><quantity>2</quantity></option></category>
  <category id=""FEES"" usage=""L""><option id=""SETUP"" rid=""r3""><quantity>1</quantity></option></category>
</lineitem></configuration>";
            using (var server = new AxServer(Ax7EntityTests.csdl()))
            {
                // The header carries two customer accounts; the last assert expects the ordering
                // account, not the invoice account.
                server.Add("ExpSalesOrderHeaders", new JObject { ["dataAreaId"] = "usmf", ["RecordId"] = "1", ["SalesOrderNumber"] = "SO-1", ["OrderingCustomerAccountNumber"] = "US-001", ["InvoiceCustomerAccountNumber"] = "US-002" });
                // The one line AX already has: keyed by InventoryLotId, quantity 1, record id r1.
                server.Add("ExpSalesOrderLines", new JObject { ["dataAreaId"] = "usmf", ["InventoryLotId"] = "LOT-1", ["SalesOrderNumber"] = "SO-1", ["ItemNumber"] = "DESK-100", ["OrderedSalesQuantity"] = 1, ["LineDeliveryType"] = "OrderLine", ["Exp_recordid"] = "r1", ["Exp_nestedlinenumber"] = "001" });
                var context = Ax7EntityTests.ax7Context(server);
                context.EntityIdentifier = new AxEntityIdentifier { Type = MSAxConfigurableType.Order, Id = "SO-1" };
                context.SaveContext = new Save("FEES");
                // ExistingLines is set before the worker runs and is what lets it update the DESK
                // line instead of creating another.
                context.ExistingLines = AxProxiesManager.GetEntities(context, MSAxConfigurableType.SalesOrderLine, new[] { "SO-1" }).ToList();
                // ConfigEntity parses the XML; index 0 is its single line item.
                var configuration = new AxConfiguration(context, new ConfigEntity(xml)[0]);

                new SalesLineWorker(context).UpdateAxSalesLines(configuration);
                // The null filter keeps lines that got no UsedLine out of the write.
                AxProxiesManager.UpdateEntities(context, configuration.SalesLines.Select(l => l.UsedLine).Where(l => l != null));

                // Exactly two records: the existing DESK line now at 2, then the new LAMP line.
                // There is no SETUP line because FEES is suppressed, and both carry SO-1 from the
                // identifier.
                Assert.Equal(new[] { "DESK-100 2 r1 SO-1", "LAMP-01 1 r2 SO-1" }, server.Records("ExpSalesOrderLines").Select(l => $"{l["ItemNumber"]} {(int)l["OrderedSalesQuantity"]} {l["Exp_recordid"]} {l["SalesOrderNumber"]}"));
                // Reads the SO-1 header and expects its OrderingCustomerAccountNumber, US-001.
                Assert.Equal("US-001", new CustomerWorker(context).getCustomerId(MSAxConfigurableType.SalesOrder, "SO-1", null));
            }
        }

        [Fact]
        public void QuotationLinesAreCreated()
        {
            const string xml = @"<configuration><lineitem id=""0"" seriesid="""" modelid=""STD"">
  <category id=""DESK"" usage=""L""><option id=""DESK-100"" rid=""r1""><quantity>3</quantity></option></category>
</lineitem></configuration>";
            using (var server = new AxServer(Ax7EntityTests.csdl()))
            {
                var context = Ax7EntityTests.ax7Context(server);
                context.EntityIdentifier = new AxEntityIdentifier { Type = MSAxConfigurableType.Quotation, Id = "QU-1" };
                context.SaveContext = new Save();
                // With no existing lines, the option can only become a new line.
                context.ExistingLines = new List<MSAxEntity>();
                var configuration = new AxConfiguration(context, new ConfigEntity(xml)[0]);

                new SalesLineWorker(context).UpdateAxSalesLines(configuration);
                AxProxiesManager.UpdateEntities(context, configuration.SalesLines.Select(l => l.UsedLine));

                // Quotation lines land in ExpSalesQuotationLines, with the quantity in
                // RequestedSalesQuantity and the number QU-1 taken from the identifier.
                Assert.Equal(new[] { "DESK-100 3 r1 QU-1" }, server.Records("ExpSalesQuotationLines").Select(l => $"{l["ItemNumber"]} {(int)l["RequestedSalesQuantity"]} {l["Exp_recordid"]} {l["SalesQuotationNumber"]}"));
            }
        }

        [Fact]
        public void ProjectQuotationLinesAreCreatedAndUpdatedInPlace()
        {
            // The same configuration at a given quantity; its ERP_ItemNo property PQ-100 is what
            // the assert expects as the item number instead of the option id.
            string xml(int quantity) => $@"<configuration><lineitem id=""0"" seriesid="""" modelid=""STD"">
  <category id=""DESK"" usage=""L""><option id=""DESK-100"" rid=""r1""><property id=""ERP_ItemNo"">PQ-100</property><quantity>{quantity}</quantity></option></category>
</lineitem></configuration>";
            using (var server = new AxServer(Ax7EntityTests.csdl()))
            {
                var context = Ax7EntityTests.ax7Context(server);
                context.EntityIdentifier = new AxEntityIdentifier { Type = MSAxConfigurableType.ProjectQuotation, Id = "QU-2" };
                context.SaveContext = new Save();
                context.ExistingLines = new List<MSAxEntity>();
                // The first pass, with 3, creates the line. Re-reading ExistingLines after it lets
                // the second pass, with 5, find that line and update it rather than add another.
                foreach (var quantity in new[] { 3, 5 })
                {
                    var configuration = new AxConfiguration(context, new ConfigEntity(xml(quantity))[0]);
                    new SalesLineWorker(context).UpdateAxSalesLines(configuration);
                    AxProxiesManager.UpdateEntities(context, configuration.SalesLines.Select(l => l.UsedLine));
                    context.ExistingLines = AxProxiesManager.GetEntities(context, MSAxConfigurableType.ProjectQuotationLine, new[] { "QU-2" }).ToList();
                }

                // A single record at quantity 5 with QuotationType Project, written to the same
                // entity set as ordinary quotations.
                Assert.Equal(new[] { "PQ-100 5 Project QU-2" }, server.Records("ExpSalesQuotationLines").Select(l => $"{l["ItemNumber"]} {(int)l["RequestedSalesQuantity"]} {l["QuotationType"]} {l["SalesQuotationNumber"]}"));
            }
        }

        [Fact]
        public void NewLinesAreNumberedBesideTheirConfigurationAndKeysReadFromSelfLinks()
        {
            var lines = new List<LineNumberInfo>
            {
                new LineNumberInfo { LineNum = 1, ConfigLineNum = 1 },
                new LineNumberInfo { LineNum = 0, ConfigLineNum = 1 },
                new LineNumberInfo { LineNum = 2, ConfigLineNum = 2 },
                new LineNumberInfo { LineNum = 0, ConfigLineNum = 3 },
            };

            LineNumberBehaviorUtility.PreserveLineNumbers(lines);
            Assert.Equal(new[] { 1m, 1.01m, 2m, 3m }, lines.Select(l => l.LineNum));

            // Renumbers in list order from 1 in whole steps, so 1.01 becomes 2 and the rest shift
            // up.
            LineNumberBehaviorUtility.RewriteLineNumbers(lines);
            Assert.Equal(new[] { 1m, 2m, 3m, 4m }, lines.Select(l => l.LineNum));

            var selfLink = "http://127.0.0.1/data/SalesOrderLines(dataAreaId='usmf',InventoryLotId='000123')";
            // The key is the InventoryLotId value inside the parentheses of the self link.
            Assert.Equal("000123", SelfLinkParser.GetNaturalKey(MSAxConfigurableType.OrderLine, selfLink));
            // A link with no key segment gives null instead of throwing.
            Assert.Null(SelfLinkParser.GetNaturalKey(MSAxConfigurableType.OrderLine, "SalesOrderLines"));
        }

        [Fact]
        public void NewLinesOfDifferentConfigurationsGetDistinctNumbers()
        {
            // Two new lines from different configurations.
            var lines = new List<LineNumberInfo>
            {
                new LineNumberInfo { LineNum = 0, ConfigLineNum = 1 },
                new LineNumberInfo { LineNum = 0, ConfigLineNum = 2 },
            };

            LineNumberBehaviorUtility.PreserveLineNumbers(lines);
            // Each takes its configuration's number, 1 and 2, so they do not collide.
            Assert.Equal(new[] { 1m, 2m }, lines.Select(l => l.LineNum));
        }

        [Fact]
        public void LineNotesAreSplitOnAMultiCharacterDelimiter()
        {
            // Four fields separated by the two-character delimiter; Single requires exactly one
            // note. The single backslashes in the path survive because only "||" splits.
            var note = ExpDocuRef.Parse("Spec||Note||Oak top||c:\\docs\\desk.pdf", "||").Single();

            Assert.Equal(new[] { "Spec", "Note", "Oak top", "c:\\docs\\desk.pdf" }, new[] { note.Name, note.TypeId, note.Note, note.FilePath });
        }
    }
}
