/*
 * Talks SOAP to an in-process NetSuite server that is built for each test from NetSuiteAccountData
 * and disposed afterwards. client() points a fresh NetSuiteService at the server's data-center
 * URL, with the account id in the query string. It also gives the service a cookie container,
 * which lets a login's session cookie authenticate later calls. The tests cover login with roles,
 * a login fault, and a configuration record written, searched and read back. They also cover error
 * messages from failed writes, the configuration reference kept on a generic NsRecord, and
 * record-type mapping.
 */
using System;
using System.Linq;
using System.Net;
using System.Web.Services.Protocols;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.NetSuite.Core.Reflection;
using Renlerio.NetSuite.Core.Sdk.Svc;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
using Xunit;

namespace Renlerio.NetSuite.Core.Sdk.Tests
{
    /// <summary>
    /// The SuiteTalk client and its extensions over real SOAP against the NetSuite replacement,
    /// and the configuration field rules of the generic record.
    /// </summary>
    public class SuiteTalkClientTests : IDisposable
    {
        /// <summary>
        /// A new instance per test, so records added by one test are not seen by another.
        /// </summary>
        private readonly NetSuiteServer.NetSuiteServer _server = new NetSuiteServer.NetSuiteServer(NetSuiteAccountData.Create());

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// Without the CookieContainer the session cookie from login would be dropped, and later
        /// calls without a passport would not be authenticated.
        /// </summary>
        private NetSuiteService client() => new NetSuiteService
        {
            Url = _server.DataCenterUrl + "/services/NetSuitePort_2018_2?c=" + NetSuiteAccountData.AccountId,
            CookieContainer = new CookieContainer()
        };

        [Fact]
        public void LoginReturnsRolesAndKeepsTheSession()
        {
            var service = client();
            var roles = service.WebServiceLogin(new Passport { account = NetSuiteAccountData.AccountId, email = NetSuiteAccountData.Email, password = NetSuiteAccountData.Password }).ToList();

            // Roles come back in the order they were added, default first.
            Assert.Equal(new[] { "3", "1001" }, roles.Select(r => r.InternalId));
            Assert.Equal("Administrator", roles[0].Name);
            // no passport header: the session cookie of the login authenticates
            var ids = service.getCustomizationId(new CustomizationType { getCustomizationType = GetCustomizationType.customRecordType, getCustomizationTypeSpecified = true }, false);
            Assert.Equal("customrecordexp_config", ids.customizationRefList.Single().scriptId);
        }

        [Fact]
        public void WrongPasswordIsAFault()
        {
            // A bad password is a SOAP fault whose message carries the NetSuite error code.
            var e = Assert.ThrowsAny<SoapException>(() => client().WebServiceLogin(new Passport { account = NetSuiteAccountData.AccountId, email = NetSuiteAccountData.Email, password = "wrong" }));
            Assert.Contains("INVALID_LOGIN_CREDENTIALS", e.Message);
        }

        [Fact]
        public void ConfigRecordRoundTripsAndFailuresReadAsMessages()
        {
            var service = client();
            // Here the passport header authenticates each call instead of a session cookie.
            service.passport = new Passport { account = NetSuiteAccountData.AccountId, email = NetSuiteAccountData.Email, password = NetSuiteAccountData.Password };
            // The internal id of the configuration record type, needed as the new record's
            // recType.
            var typeId = service.getCustomizationId(new CustomizationType { getCustomizationType = GetCustomizationType.customRecordType, getCustomizationTypeSpecified = true }, false).customizationRefList[0].internalId;

            var record = new CustomRecord { recType = new RecordRef { internalId = typeId, type = RecordType.customRecordType, typeSpecified = true } };
            // Fills the custom fields with the XML, configuration id 42 and the record kind.
            // Fields are addressed by script id, leaving internalId null, as the next line checks.
            record.WriteConfigInfo(NsVersion.Ns2018_2, "<config a=\"1\"/>", "42", "Estimate");
            Assert.All(record.customFieldList, f => Assert.Null(f.internalId));
            var written = service.add(record);
            Assert.True(written.status.isSuccess);

            // Searches the configuration-id field for "42"; exactly one record must match.
            var found = service.search(new CustomRecordSearchBasic
            {
                recType = new RecordRef { internalId = typeId },
                customFieldList = new SearchCustomField[] { new SearchStringCustomField { scriptId = ServiceExtensions.ConfigIdField, @operator = SearchStringFieldOperator.@is, operatorSpecified = true, searchValue = "42" } }
            });
            var loaded = (CustomRecord)found.recordList.Single();
            Assert.Equal("<config a=\"1\"/>", loaded.ReadConfig());
            // The search finds the same record that add created.
            Assert.Equal(((CustomRecordRef)written.baseRef).internalId, loaded.internalId);

            var missing = service.update(new Estimate { internalId = "999999", memo = "x" });
            Assert.False(missing.status.isSuccess);
            // The failure's detail is formatted as code, colon, message.
            Assert.Equal("RCRD_DSNT_EXIST: That record does not exist.", missing.status.GetErrorMessages());
            Assert.False(service.deleteOld(new RecordRef { internalId = "999999", type = RecordType.estimate, typeSpecified = true }).status.isSuccess);
        }

        [Fact]
        public void ConfigReferenceIsSetReadAndCleared()
        {
            // A sales order with id 5 and an empty customFieldList property, which
            // UpdateConfigReference needs.
            var record = new NsRecord(new NsRecordRef(NsRecordType.SalesOrder, "5"), null);
            record.Add(new NsProperty(NsPropType.Object, "customFieldList", null));

            Assert.Null(record.GetConfigId("17", NsVersion.Ns2018_2));
            // Stores 300 under type id 17. Reading with id 18 finds nothing, and customFieldList
            // is marked changed.
            record.UpdateConfigReference("300", "17", NsVersion.Ns2018_2);
            Assert.Equal("300", record.GetConfigId("17", NsVersion.Ns2018_2));
            Assert.Null(record.GetConfigId("18", NsVersion.Ns2018_2));
            Assert.True(record["customFieldList"].IsChanged);

            record.RemoveConfigReference("17", NsVersion.Ns2018_2);
            Assert.Null(record.GetConfigId("17", NsVersion.Ns2018_2));
            // A record without a customFieldList cannot hold the reference and throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new NsRecord(new NsRecordRef(NsRecordType.Customer), null).UpdateConfigReference("1", "17", NsVersion.Ns2018_2));
        }

        [Fact]
        public void RecordTypesMapBothWays()
        {
            // Some names differ between the enums: OpportunityRecord maps to opportunity and
            // InvtPart to inventoryItem. The reverse of inventoryItem is InventoryItem, and the
            // generic Item has no RecordType.
            Assert.Equal(RecordType.opportunity, NsRecordType.OpportunityRecord.ToRecordType());
            Assert.Equal(RecordType.inventoryItem, NsRecordType.InvtPart.ToRecordType());
            Assert.Equal(RecordType.salesOrder, NsRecordType.SalesOrder.ToRecordType());
            Assert.Equal(NsRecordType.InventoryItem, RecordType.inventoryItem.ToNsRecordType());
            Assert.Throws<NotSupportedException>(() => NsRecordType.Item.ToRecordType());
            // Returns the first non-empty search value, skipping the empty one, and null for a
            // null array.
            Assert.Equal("Chair", ServiceExtensions.GetSearchValue(new[] { new SearchColumnStringField { searchValue = "" }, new SearchColumnStringField { searchValue = "Chair" } }));
            Assert.Null(ServiceExtensions.GetSearchValue(null));
        }
    }
}
