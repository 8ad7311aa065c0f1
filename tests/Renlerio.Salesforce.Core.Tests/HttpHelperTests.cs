using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Renlerio.Salesforce.Core;
using Renlerio.Salesforce.Core.Contracts;
using Renlerio.Salesforce.Core.Exceptions;
using Xunit;

namespace Renlerio.Salesforce.Core.Tests
{
    /// <summary>The transport and the model against the Salesforce replacement on loopback.</summary>
    public class HttpHelperTests : System.IDisposable
    {
        private readonly SalesforceServer.SalesforceServer _server = new SalesforceServer.SalesforceServer(pageSize: 2);
        private readonly string _userId;

        public HttpHelperTests()
        {
            _userId = _server.AddUser("ann@example.com", "pw", "TOK", "Europe/Berlin");
        }

        public void Dispose() => _server.Dispose();

        private string data(string rest) => _server.BaseUrl + "/services/data/v50.0/" + rest;

        private HttpHelper signedIn()
        {
            var helper = new HttpHelper(null);
            helper.RequestToken(_server.TokenUrl, form("pwTOK"));
            return helper;
        }

        private Dictionary<string, string> form(string password) => new Dictionary<string, string>
        {
            ["grant_type"] = "password", ["client_id"] = _server.ClientId, ["client_secret"] = _server.ClientSecret,
            ["username"] = "ann@example.com", ["password"] = password
        };

        [Fact]
        public void SignInGivesTokenAndIdentity()
        {
            var helper = new HttpHelper(null);
            var token = helper.RequestToken(_server.TokenUrl, form("pwTOK"));

            Assert.True(helper.IsAuthenticated());
            Assert.Equal(_server.BaseUrl, token.instance_url);
            var user = helper.GetUserInfo(token.id);
            Assert.Equal(_userId, user.user_id);
            Assert.Equal("Europe/Berlin", user.timezone);

            var byToken = new HttpHelper(null).UseAccessToken(_server.BaseUrl + "/services/oauth2/userinfo", token.access_token);
            Assert.Equal(token.id, byToken.id);
            Assert.Equal(_server.BaseUrl, byToken.instance_url);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var helper = new HttpHelper(null);
            var ex = Assert.Throws<SalesforceException>(() => helper.RequestToken(_server.TokenUrl, form("pw")));
            Assert.Equal("invalid_grant", ex.ErrorCode);
            Assert.False(helper.IsAuthenticated());
            Assert.Equal(HttpStatusCode.Unauthorized, Assert.Throws<SalesforceException>(() => helper.GetEntity(data("limits"))).StatusCode);
        }

        [Fact]
        public void CreateQueryUpdateDelete()
        {
            var helper = signedIn();
            var ids = new[] { "Acme", "Bolt's", "Cog" }.Select(n =>
            {
                var account = new SalesforceEntity("Account", null) { ["Name"] = n };
                var id = helper.Create(data("sobjects/Account"), account);
                Assert.Equal(id, account.Id);
                return id;
            }).ToArray();

            // three records over pages of two
            var all = helper.GetSoqlResultSet(data("query"), "SELECT Id, Name FROM Account ORDER BY Name");
            Assert.Equal(new[] { "Acme", "Bolt's", "Cog" }, all.records.Select(r => r.GetString("Name", null)));
            Assert.All(all.records, r => Assert.Equal("Account", r.Name));
            Assert.True(all.records[0].IsReadOnly);

            helper.Update(data("sobjects/Account/" + ids[1]), new SalesforceEntity { ["Name"] = "Bolt" });
            Assert.Equal("Bolt", helper.GetEntity(data("sobjects/Account/" + ids[1])).GetString("Name", null));
            Assert.Equal(ids[2], helper.GetSoslResultSet(data("search"), "FIND {cog} RETURNING Account(Id, Name)").records.Single().Id);

            helper.Delete(data("sobjects/Account/" + ids[0]));
            var ex = Assert.Throws<SalesforceException>(() => helper.GetEntity(data("sobjects/Account/" + ids[0])));
            Assert.Equal("NOT_FOUND", ex.ErrorCode);
            Assert.Equal(2, helper.GetSoqlResultSet(data("query"), "SELECT count() FROM Account").totalSize);
        }

        [Fact]
        public void DescribeDrivesCleanForCreateAndUpdate()
        {
            var helper = signedIn();
            var meta = helper.GetEntityMetadata(data("sobjects/Account/describe"));
            Assert.Contains(meta.fields, f => f.GetString("name", "") == "CreatedDate" && !f.GetBoolean("createable", true));
            Assert.Contains(helper.GetEntityMetadataSet(data("sobjects")).sobjects, s => s.name == "Renlerio__Configuration__c" && s.custom);

            var account = new SalesforceEntity("Account", "001x") { ["Name"] = "Acme", ["CreatedDate"] = "2020-01-01", ["Bogus__c"] = 1 };
            account.CleanForUpdate(meta);
            Assert.Equal(new[] { "Name" }, account.Keys.ToArray());
            Assert.Equal("001x", account.Id);

            var unclean = new SalesforceEntity("Account", null) { ["Name"] = "Acme", ["CreatedDate"] = "2020-01-01" };
            Assert.Equal("INVALID_FIELD_FOR_INSERT_UPDATE", Assert.Throws<SalesforceException>(() => helper.Create(data("sobjects/Account"), unclean)).ErrorCode);
        }

        [Fact]
        public void ChildRelationshipListsChildren()
        {
            var helper = signedIn();
            var header = new SalesforceEntity("Renlerio__Configuration__c", null) { ["Renlerio__ObjectId__c"] = "006A" };
            helper.Create(data("sobjects/Renlerio__Configuration__c"), header);
            for (var i = 0; i < 3; i++)
                helper.Create(data("sobjects/Renlerio__ConfigurationChunk__c"), new SalesforceEntity("Renlerio__ConfigurationChunk__c", null) { ["Renlerio__Configuration__c"] = header.Id, ["Renlerio__SeqNo__c"] = i });

            var chunks = helper.GetEntities(data("sobjects/Renlerio__Configuration__c/" + header.Id + "/Renlerio__ConfigurationChunks__r"));
            Assert.Equal(new[] { 0d, 1d, 2d }, chunks.Select(c => c.GetDouble("Renlerio__SeqNo__c", -1)));

            helper.Delete(data("sobjects/Renlerio__Configuration__c/" + header.Id));
            Assert.Empty(_server.Org.Records("Renlerio__ConfigurationChunk__c"));
        }
    }
}
