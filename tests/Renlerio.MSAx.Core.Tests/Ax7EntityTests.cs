/*
 * Builds an OData CSDL document describing the entity sets the AX 7 proxy works with, serves it
 * with two seeded records from a local AxServer, and drives AxProxiesManager through a context
 * pointing at that server. csdl supplies the metadata and ax7Context the session, which takes its
 * execution context from BomRouteVersionTests. The test reads a customer, reads and updates an
 * order, then checks the stored record, the proxy cache and the company entity type.
 */
using System.Linq;
using DynamicsAx;
using Newtonsoft.Json.Linq;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MSAx.Core.Entities;
using Renlerio.MSAx.Core.Sdk;
using Renlerio.MSAx.Core.Sdk.Ax7;
using Xunit;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// A2: through AxProxiesManager, the AX 7 data bridge's proxy generates its client from the
    /// replacement's $metadata (which the bridge then reports cached), reads a customer and an
    /// order, and writes a change of the order back.
    /// </summary>
    public class Ax7EntityTests
    {
        /// <summary>
        /// The entity sets the proxy works with, each with a key and the fields this test reads.
        /// </summary>
        internal static string csdl()
        {
            // Each word is either Set:Type or a plural set name whose type is the name less its
            // last character: "ExpBomHeaders" gives set ExpBomHeaders and type ExpBomHeader, while
            // "People:Person" gives People and Person. ExpRouteOperationProperties needs the
            // explicit form, since dropping one character would give ExpRouteOperationPropertie.
            var sets = "ExpSalesQuotationHeaders ExpSalesQuotationLines ExpSalesOrderHeaders ExpSalesOrderLines ExpBomConfigurations ExpBomHeaders BillOfMaterialsLines ExpBomVersions ExpCompanyInfos ExpConfigurations ExpEcoResProducts ExpEcoResProductMasterConfigurations ProductMasterColors ProductMasterStyles ProductMasterSizes ExpEcoResProductMasters ExpEcoResProductVariants ExpEcoResReleasedProducts ExpEcoResReleasedProductVariants ExpRouteHeaders ExpRouteRouteOperations ExpRouteVersions ExpSystemUsers People:Person Workers:Worker ExpConfigDimensions ExpLeanAllocationKeyAssignments ExpLeanProductAssignments ExpDocuRefs ExpRouteOperationProperties:ExpRouteOperationProperties SecurityUserRoles ExpRouteResourceRequirements SecurityRoles"
                .Split(' ').Select(s => s.Contains(':') ? (set: s.Split(':')[0], type: s.Split(':')[1]) : (set: s, type: s.Substring(0, s.Length - 1))).ToList();
            // Configuration dimensions, BOM and route headers and order lines are keyed by the id AX numbers.
            string key(string type) => type == "ExpConfigDimension" ? "Name" : type == "ExpBomHeader" ? "BOMId" : type == "ExpRouteHeader" ? "RouteId" : type == "ExpSalesOrderLine" || type == "ExpSalesQuotationLine" ? "InventoryLotId" : "RecordId";
            // Types keyed by something other than RecordId get no extra fields unless their name
            // ends in Line, so ExpBomHeader and ExpConfigDimension stay key-only, while
            // ExpSalesOrderLine, keyed by InventoryLotId, still gets its order fields. Branch
            // order matters: ExpBomVersion and ExpBomConfiguration are matched before the general
            // Contains("Bom") case, which would give them only BOMId, and ExpRouteVersion before
            // StartsWith("ExpRoute"), which gives ExpRouteRouteOperation and
            // ExpRouteResourceRequirement a RouteId. Types matching no branch, such as Person, get
            // no extra fields.
            string extra(string type) => key(type) != "RecordId" && !type.EndsWith("Line") ? string.Empty
                : type == "ExpBomVersion" ? @"<Property Name=""BOMId"" Type=""Edm.String"" /><Property Name=""ManufacturedItemNumber"" Type=""Edm.String"" /><Property Name=""IsActive"" Type=""Edm.String"" />"
                : type == "ExpRouteVersion" ? @"<Property Name=""RouteId"" Type=""Edm.String"" /><Property Name=""ItemNumber"" Type=""Edm.String"" /><Property Name=""IsActive"" Type=""Edm.String"" />"
                : type == "BillOfMaterialsLine" ? @"<Property Name=""BOMId"" Type=""Edm.String"" /><Property Name=""ItemNumber"" Type=""Edm.String"" /><Property Name=""Quantity"" Type=""Edm.Decimal"" />"
                : type == "ExpConfiguration" ? @"<Property Name=""ConfigId"" Type=""Edm.String"" /><Property Name=""ConfigType"" Type=""Edm.String"" /><Property Name=""ConfigXml"" Type=""Edm.String"" />"
                : type == "ExpBomConfiguration" ? @"<Property Name=""ExpBomRouteType"" Type=""Edm.String"" /><Property Name=""ItemId"" Type=""Edm.String"" /><Property Name=""RefRecId"" Type=""Edm.String"" />"
                : type.Contains("Bom") ? @"<Property Name=""BOMId"" Type=""Edm.String"" />"
                : type.StartsWith("ExpRoute") ? @"<Property Name=""RouteId"" Type=""Edm.String"" />"
                : type == "ExpSalesOrderHeader" ? @"<Property Name=""SalesOrderNumber"" Type=""Edm.String"" /><Property Name=""CustomerRequisitionNumber"" Type=""Edm.String"" /><Property Name=""OrderingCustomerAccountNumber"" Type=""Edm.String"" /><Property Name=""InvoiceCustomerAccountNumber"" Type=""Edm.String"" />"
                : type == "ExpSalesOrderLine" ? @"<Property Name=""SalesOrderNumber"" Type=""Edm.String"" /><Property Name=""Exp_recordid"" Type=""Edm.String"" /><Property Name=""Exp_nestedlinenumber"" Type=""Edm.String"" /><Property Name=""Exp_linenumber"" Type=""Edm.Int32"" /><Property Name=""ItemNumber"" Type=""Edm.String"" /><Property Name=""OrderedSalesQuantity"" Type=""Edm.Decimal"" /><Property Name=""SalesPrice"" Type=""Edm.Decimal"" /><Property Name=""SalesUnitSymbol"" Type=""Edm.String"" /><Property Name=""LineDeliveryType"" Type=""Edm.String"" />"
                : type == "ExpSalesQuotationLine" ? @"<Property Name=""SalesQuotationNumber"" Type=""Edm.String"" /><Property Name=""Exp_recordid"" Type=""Edm.String"" /><Property Name=""Exp_nestedlinenumber"" Type=""Edm.String"" /><Property Name=""ItemNumber"" Type=""Edm.String"" /><Property Name=""RequestedSalesQuantity"" Type=""Edm.Decimal"" /><Property Name=""QuotationType"" Type=""Edm.String"" /><Property Name=""LineDeliveryType"" Type=""Microsoft.Dynamics.DataEntities.LineDeliveryType"" Nullable=""false"" />"
                : type == "ExpEcoResProduct" ? @"<Property Name=""ProductNumber"" Type=""Edm.String"" /><Property Name=""ProductSubType"" Type=""Edm.String"" />"
                : type == "ExpEcoResReleasedProduct" ? @"<Property Name=""ItemNumber"" Type=""Edm.String"" /><Property Name=""SalesUnitSymbol"" Type=""Edm.String"" />"
                : type == "ExpSystemUser" ? @"<Property Name=""Alias"" Type=""Edm.String"" /><Property Name=""UserID"" Type=""Edm.String"" />"
                : type == "SecurityRole" ? @"<Property Name=""SecurityRoleName"" Type=""Edm.String"" /><Property Name=""Description"" Type=""Edm.String"" />"
                : type == "SecurityUserRole" ? @"<Property Name=""UserId"" Type=""Edm.String"" /><Property Name=""SecurityRoleName"" Type=""Edm.String"" />" : string.Empty;
            // Every generated type has a two-part key, dataAreaId plus the key chosen above, both
            // as non-nullable strings; for ExpSalesOrderLine that is dataAreaId and
            // InventoryLotId, followed by its extra properties.
            var types = string.Concat(sets.Select(s => $@"<EntityType Name=""{s.type}""><Key><PropertyRef Name=""dataAreaId"" /><PropertyRef Name=""{key(s.type)}"" /></Key><Property Name=""dataAreaId"" Type=""Edm.String"" Nullable=""false"" /><Property Name=""{key(s.type)}"" Type=""Edm.String"" Nullable=""false"" />{extra(s.type)}</EntityType>"));
            // Each set refers to its type through the namespace Microsoft.Dynamics.DataEntities,
            // which has to match the Namespace declared on the Schema element below.
            var containers = string.Concat(sets.Select(s => $@"<EntitySet Name=""{s.set}"" EntityType=""Microsoft.Dynamics.DataEntities.{s.type}"" />"));
            // The Customer type and its set are written by hand, keyed by dataAreaId and
            // CustomerAccount with OrganizationName as the one extra field; the LineDeliveryType
            // enum is declared here because the property on ExpSalesQuotationLine refers to it by
            // this qualified name.
            return $@"<?xml version=""1.0"" encoding=""utf-8""?>
<edmx:Edmx Version=""4.0"" xmlns:edmx=""http://docs.oasis-open.org/odata/ns/edmx""><edmx:DataServices>
<Schema Namespace=""Microsoft.Dynamics.DataEntities"" xmlns=""http://docs.oasis-open.org/odata/ns/edm"">
<EnumType Name=""LineDeliveryType""><Member Name=""OrderLine"" Value=""0"" /><Member Name=""OrderLineWithMultipleDeliveries"" Value=""1"" /><Member Name=""DeliveryLine"" Value=""2"" /></EnumType>
<EntityType Name=""Customer""><Key><PropertyRef Name=""dataAreaId"" /><PropertyRef Name=""CustomerAccount"" /></Key><Property Name=""dataAreaId"" Type=""Edm.String"" Nullable=""false"" /><Property Name=""CustomerAccount"" Type=""Edm.String"" Nullable=""false"" /><Property Name=""OrganizationName"" Type=""Edm.String"" /></EntityType>
{types}
<EntityContainer Name=""Resources""><EntitySet Name=""Customers"" EntityType=""Microsoft.Dynamics.DataEntities.Customer"" />{containers}</EntityContainer>
</Schema></edmx:DataServices></edmx:Edmx>";
        }

        [Fact]
        public void CustomerIsReadAndOrderUpdatedThroughTheProxiesManager()
        {
            using (var server = new AxServer(csdl()))
            {
                server.Add("Customers", new JObject { ["dataAreaId"] = "usmf", ["CustomerAccount"] = "US-001", ["OrganizationName"] = "Contoso" });
                // The order's key is RecordId 1, while the test looks it up by its sales order
                // number SO-001.
                server.Add("ExpSalesOrderHeaders", new JObject { ["dataAreaId"] = "usmf", ["RecordId"] = "1", ["SalesOrderNumber"] = "SO-001", ["CustomerRequisitionNumber"] = "PO-1" });
                var context = ax7Context(server);

                var customer = AxProxiesManager.GetEntity(context, MSAxConfigurableType.Customer, "US-001");
                Assert.Equal("Contoso", customer.GetValue("OrganizationName"));
                // An account with no record is expected to come back as null rather than as an
                // exception.
                Assert.Null(AxProxiesManager.GetEntity(context, MSAxConfigurableType.Customer, "US-404"));

                var order = AxProxiesManager.GetEntity(context, MSAxConfigurableType.SalesOrder, "SO-001");
                order.SetValue("CustomerRequisitionNumber", "PO-2");
                AxProxiesManager.UpdateEntity(context, order);
                // The change is checked on the server's stored record itself, and Single also
                // requires that exactly one order record remains after the update.
                Assert.Equal("PO-2", (string)server.Records("ExpSalesOrderHeaders").Single()["CustomerRequisitionNumber"]);
                // Working with the sales order is expected to leave both the order proxy and the
                // order-line proxy reported as cached.
                Assert.True(AxProxiesManager.IsProxyCached(context, MSAxConfigurableType.SalesOrder));
                Assert.True(AxProxiesManager.IsProxyCached(context, MSAxConfigurableType.SalesOrderLine));
                // The data service's one proxy also serves the company list.
                Assert.Equal("ExpCompanyInfo", context.AxDataBridge.CreateIAxProxy(MSAxConfigurableType.Customer, null).GetEntityType(MSAxConfigurableType.Company).Name);
            }
        }

        /// <summary>
        /// The session an AX 7 integrator opens on the replacement's usmf company.
        /// </summary>
        internal static DynamicServiceContext ax7Context(AxServer server)
        {
            // The port is the local server's own, and the company identifier usmf matches the
            // dataAreaId of both seeded records.
            var identifier = new AxIdentifier(MSAxVersion.Ax7, string.Empty, "127.0.0.1", server.BaseUri.Port, 8201, false, new AxCompanyIdentifier("usmf"), null);
            // The data bridge is built with a null entity identifier, and the execution context
            // comes from BomRouteVersionTests.
            return new DynamicServiceContext(new AxWebIntegratorExtensionBase(), BomRouteVersionTests.executionContext(), identifier, new Ax7DataBridge((AxEntityIdentifier)null));
        }
    }
}
