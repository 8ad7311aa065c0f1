/*
 * Seeds an in-memory account with a user, a token, a custom record type, a saved item search, a
 * customer with one sales order and three inventory items, then starts a local server over that
 * account. A proxy logs in with the token and lists the user's roles. It then saves the file's
 * configuration on the sales order, reads it back and prints two pages of items. The exit code is
 * 0 only when the id returned on save equals the id read back.
 */
using System;
using System.IO;
using System.Linq;
using NetSuiteServer;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.NetSuite.Core;
using Renlerio.NetSuite.Core.Sdk;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;

namespace Renlerio.Examples
{
    /// <summary>
    /// netsuite CONFIG.xml: stores a configuration on a sales order of the NetSuite replacement
    /// through NsServiceProxy (token login), reads it back and lists the item catalogue page by
    /// page.
    /// </summary>
    public static class NetSuiteExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: netsuite CONFIG.xml");
                return 2;
            }
            var account = new NetSuiteAccount("TSTDRV1");
            account.AddUser("ann@example.com", "s3cret", new WsRole { role = new RecordRef { internalId = "3", name = "Administrator" } });
            account.AddToken("ann@example.com", "ck", "cs", "tk", "ts");
            account.AddCustomization(new CustomRecordType { scriptId = "customrecordexp_config", recordName = "Renlerio Configuration" });
            account.AddSavedItemSearch("customsearchexp_itemsearch");
            var customer = account.AddRecord(new Customer { entityId = "Acme" });
            // AddRecord returns the record's internal id. The customer's id ties the order to it,
            // and the order's id addresses the order in the proxy calls below.
            var order = account.AddRecord(new SalesOrder { tranId = "SO-1", entity = new RecordRef { internalId = customer } });
            foreach (var item in new[] { "CHAIR-1", "CHAIR-2", "DESK-1" })
                account.AddRecord(new InventoryItem { itemId = item, displayName = item.ToLowerInvariant() });

            using (var server = new NetSuiteServer.NetSuiteServer(account))
            {
                // DataCenterUrl is assigned on the type itself, before any proxy is created, so
                // the setting holds for the whole process.
                NetSuiteService.DataCenterUrl = server.DataCenterUrl;
                // The role id given here matches the role the user was given when the account was
                // seeded.
                var identifier = new NetSuiteIdentifier(NsVersion.Ns2018_2, "TSTDRV1", "ann@example.com", "s3cret", false, false, "3");
                INsServiceProxy proxy = new NsServiceProxy();
                // The OAuth values match the consumer and token pairs registered with AddToken
                // when the account was seeded.
                proxy.SetCredentials(new NsServiceCredential(identifier) { NsOAuth = new NsOAuth("ck", "cs", "tk", "ts"), SsoEmail = "ann@example.com" });
                Console.WriteLine("roles: " + string.Join(", ", proxy.GetAvailableUserRoles().Select(r => r.Name)));

                var orderRef = new NsRecordRef(NsRecordType.SalesOrder, order);
                var configId = proxy.SaveConfig(File.ReadAllText(args[0]), string.Empty, orderRef);
                string readId;
                var xml = proxy.GetConfig(orderRef, out readId);
                Console.WriteLine($"configuration {readId} of sales order {order}: {xml}");

                string searchId = null;
                // searchId starts null and is passed by reference, so whatever the first page call
                // sets is handed to the second; the first argument stays 2 for both pages.
                for (var page = 1; page <= 2; page++)
                    Console.WriteLine($"items page {page}: " + string.Join(", ", proxy.GetItemsPage(2, page, ref searchId).Select(i => i["ItemId"].Value)));
                return configId == readId ? 0 : 1;
            }
        }
    }
}
