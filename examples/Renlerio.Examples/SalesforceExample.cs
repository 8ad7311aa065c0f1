/*
 * Runs one round trip of a configuration XML file through the Salesforce proxy against a server
 * started on loopback. A user is registered, the proxy signs in, a new Opportunity is saved, and
 * the XML is stored against it and then read back. In between, the header record's fields and the
 * data length of each chunk record reached through the header are printed. The exit code is 0 when
 * the text read back equals the file, 1 when it differs, and 2 for a wrong argument count.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Renlerio.MPC.Common.Integration.Salesforce;
using Renlerio.Salesforce.Core.Contracts;
using Renlerio.Salesforce.Core.Framework;
using Renlerio.Salesforce.Core.Sdk;
using Renlerio.Salesforce.Core.Sdk.Contracts;

namespace Renlerio.Examples
{
    /// <summary>
    /// salesforce CONFIG.xml: job S3 against the Salesforce replacement started on loopback. Signs
    /// in, stores the configuration on a new Opportunity in chunks, reads it back and prints the
    /// header the proxy wrote.
    /// </summary>
    public static class SalesforceExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Renlerio.Examples salesforce CONFIG.xml");
                return 2;
            }
            var configXml = File.ReadAllText(args[0]);
            // Every call below goes to this server, which is disposed when the block ends, after
            // the result is known.
            using (var server = new SalesforceServer.SalesforceServer())
            {
                server.AddUser("demo@example.com", "demo", "TOKEN");
                // The user name, password and token must match the AddUser call above. LoginUrl is
                // set to the server's base URL so that sign-in goes to it.
                var identifier = new SalesforceIdentifier("v50.0", new NetworkCredential("demo@example.com", "demo"), server.ClientId, server.ClientSecret, "TOKEN", false) { LoginUrl = server.BaseUrl };
                var proxy = new SalesforceServiceProxy(identifier);
                InjectContainer.SingletonContainer.Inject(proxy);

                Console.WriteLine("signed in: " + proxy.Authenticate() + ", org " + ((ISalesforceServiceProxy)proxy).OrgUri + ", user " + proxy.GetUserInfo().username);
                var opportunity = new SalesforceEntity("Opportunity", null) { ["Name"] = Path.GetFileName(args[0]) };
                // The Opportunity is saved before it is passed to SaveConfig and, later, to
                // GetConfig.
                proxy.SaveEntities(new[] { opportunity });
                // The returned Id names the header record; it is used below both to fetch that
                // record and to list its chunk records.
                var headerId = proxy.SaveConfig(configXml, opportunity);

                var header = proxy.GetEntity("Renlerio__Configuration__c", headerId);
                foreach (var field in new[] { "RevisionNumber", "TotalLength", "CompressedLength", "ChunkCount", "ConfigCount" })
                {
                    Console.WriteLine(field + ": " + header.GetString("Renlerio__" + field + "__c", ""));
                }
                var chunks = proxy.GetEntities("Renlerio__Configuration__c", headerId, "Renlerio__ConfigurationChunks__r");
                // Prints each chunk's data length in the order GetEntities returns the chunks.
                Console.WriteLine("chunk lengths: " + string.Join(", ", chunks.Select(c => c.GetString("Renlerio__ChunkData__c", "").Length)));
                // `==` on strings compares the whole text ordinally, so any changed character,
                // even whitespace, counts as different.
                var same = proxy.GetConfig(opportunity) == configXml;
                Console.WriteLine("read back " + (same ? "identical" : "DIFFERENT"));
                return same ? 0 : 1;
            }
        }
    }
}
