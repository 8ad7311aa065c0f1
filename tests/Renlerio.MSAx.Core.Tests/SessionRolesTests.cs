/*
 * Checks how a session is built from an AX 7 identifier whose credential is the default one. The
 * session is expected to sign in with the user credential passed to it instead. Roles and user
 * data then come back from the in-process OData server. The server is seeded with two roles, one
 * system user and three user-role links, two of them for that user. The assertions read roles
 * through AxDataBridge, and the user and its roles through AxProxiesManager.
 */
using System.Linq;
using DynamicsAx;
using Newtonsoft.Json.Linq;
using Renlerio.Core.Network.Security;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MSAx.Core.Sdk;
using Xunit;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// A1: a session made from the AX 7 identifier whose service account is the process's default
    /// login signs in as the user instead and reads the roles AX offers; through AxProxiesManager
    /// the signed-in user is found by alias and the user's security roles are read.
    /// </summary>
    public class SessionRolesTests
    {
        [Fact]
        public void SessionUsesTheUserAndReadsUserAndRoles()
        {
            using (var server = new AxServer(Ax7EntityTests.csdl()))
            {
                server.Add("SecurityRoles", new JObject { ["dataAreaId"] = "usmf", ["RecordId"] = "1", ["SecurityRoleName"] = "Sales clerk", ["Description"] = "Takes orders" });
                server.Add("SecurityRoles", new JObject { ["dataAreaId"] = "usmf", ["RecordId"] = "2", ["SecurityRoleName"] = "Buyer", ["Description"] = "Buys parts" });
                server.Add("ExpSystemUsers", new JObject { ["dataAreaId"] = "usmf", ["RecordId"] = "1", ["Alias"] = "alice@contoso.com", ["UserID"] = "alice" });
                server.Add("SecurityUserRoles", new JObject { ["dataAreaId"] = "usmf", ["RecordId"] = "1", ["UserId"] = "alice", ["SecurityRoleName"] = "Sales clerk" });
                server.Add("SecurityUserRoles", new JObject { ["dataAreaId"] = "usmf", ["RecordId"] = "2", ["UserId"] = "alice", ["SecurityRoleName"] = "Product designer" });
                server.Add("SecurityUserRoles", new JObject { ["dataAreaId"] = "usmf", ["RecordId"] = "3", ["UserId"] = "bob", ["SecurityRoleName"] = "System administrator" });
                // The identifier holds only UserNamePasswordCredential.CreateDefault(); the
                // credential passed next is the one the session is expected to use.
                var identifier = new AxIdentifier(MSAxVersion.Ax7, string.Empty, "127.0.0.1", server.BaseUri.Port, 8201, false, new AxCompanyIdentifier("usmf"), UserNamePasswordCredential.CreateDefault());

                var context = DynamicServiceContext.GenerateFromAxIdentifier(identifier, new UserNamePasswordCredential("alice", "secret", "CONTOSO"));

                Assert.Equal("alice", context.GetCredentials().UserName);
                // The two roles come back as Buyer, Sales clerk, the reverse of the order they
                // were added in.
                Assert.Equal(new[] { "Buyer", "Sales clerk" }, context.AxDataBridge.GetRoles().Select(r => r.Name));
                // The user is looked up by alias, not by user id.
                var user = AxProxiesManager.GetEntity(context, MSAxConfigurableType.SystemUser, "alice@contoso.com");
                var roles = AxProxiesManager.GetEntities(context, MSAxConfigurableType.SystemUserRole, new[] { (string)user.GetValue("UserID") });
                // Only the two links for this user id come back, in the order added. A role name
                // with no SecurityRoles record is still returned.
                Assert.Equal(new[] { "Sales clerk", "Product designer" }, roles.Select(r => r.GetValue("SecurityRoleName")));
                Assert.Single(AxProxiesManager.GetEntities(context, MSAxConfigurableType.SystemUserRole, new string[0]));
            }
        }
    }
}
