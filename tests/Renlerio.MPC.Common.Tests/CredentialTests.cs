/*
 * Covers credential helpers and inbound property query text. It checks joining domain and user
 * name, the default and Salesforce credentials, finding property tokens with RegToken_Property,
 * and how QueryRunnerBase.ReplaceTokenParameters fills tokens in SQL and FetchXML text.
 * TokenRunner exists only to reach that method through a concrete runner whose query members do
 * nothing.
 */
using System.Net;
using Renlerio.Core.Network;
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.InboundPropQueries;
using Renlerio.MPC.Common.Picker;
using Renlerio.RegexLib.Common.Query;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class CredentialTests
    {
        [Fact]
        public void DomainAndUserNameJoinOnlyWithADomain()
        {
            // The domain joins with a backslash; with no domain the user name stands alone.
            Assert.Equal(@"CORP\ann", new NetworkCredential("ann", "pw", "CORP").GetDomainAndUserName());
            Assert.Equal("ann", new NetworkCredential("ann", "pw").GetDomainAndUserName());
        }

        [Fact]
        public void TheDefaultCredentialIsTheProcessIdentity()
        {
            var credential = UserNamePasswordCredential.CreateDefault();
            Assert.True(credential.IsDefault && credential.IsValid);
            // The default credential hands back the same shared instance, not a copy.
            Assert.Same(CredentialCache.DefaultNetworkCredentials, credential.ToNetworkCredential());
            // A null user name makes the credential invalid.
            Assert.False(new UserNamePasswordCredential(null, "pw", null).IsValid);
            Assert.Equal("CORP", new UserNamePasswordCredential(new NetworkCredential("ann", "pw", "CORP")).Domain);
        }

        [Fact]
        public void SalesforceSendsThePasswordWithItsSecurityToken()
        {
            var credential = new SalesforceUserNamePasswordCredential("app", "secret", "ann", "pw", "TOKEN");
            // The security token is appended directly to the password.
            Assert.Equal("pwTOKEN", credential.ToNetworkCredential().Password);
            // With null in place of "secret", the credential is invalid.
            Assert.False(new SalesforceUserNamePasswordCredential("app", null, "ann", "pw", "TOKEN").IsValid);
        }

        [Fact]
        public void PropertyTokensInQueryTextAreFound()
        {
            // Both token forms are found: {[Frame.Width]} with a category, and {cpq:[Depth]}.
            var matches = new RegToken_Property().Matches("SELECT * FROM t WHERE a = {[Frame.Width]} AND b = {cpq:[Depth]}");
            Assert.Equal(2, matches.Count);
            // A dotted id splits at the dot into CATID and PROPID, while FULLPROPID keeps both
            // parts.
            Assert.Equal(("Frame.Width", "Frame", "Width"), (matches[0].Groups["FULLPROPID"].Value, matches[0].Groups["CATID"].Value, matches[0].Groups["PROPID"].Value));
            // Without a dot, the category group is empty.
            Assert.Equal(("", "Depth"), (matches[1].Groups["CATID"].Value, matches[1].Groups["PROPID"].Value));
        }

        // fills a query's property tokens as the SQL and FetchXML runners do, from the values gathered so far
        private sealed class TokenRunner : QueryRunnerBase
        {
            /// <summary>
            /// The base runner gets null, and RunQuery and CloseCachedConnections do nothing, since
            /// only token replacement is tested.
            /// </summary>
            public TokenRunner() : base(null) { }
            public override void RunQuery(InboundPropertyQuery query, CaseInsensitiveDictionary<string> props) { }
            public override void CloseCachedConnections() { }
            /// <summary>
            /// The dictionary key keeps the square brackets of the token's inner text,
            /// "[MPC.Name]".
            /// </summary>
            public string Fill(DynamicQueryType type, string text, string name) =>
                ReplaceTokenParameters(new InboundPropertyQuery(null, "Q1", type, null, text, null), new CaseInsensitiveDictionary<string> { ["[MPC.Name]"] = name });
        }

        [Fact]
        public void InboundQueryTokensTakeTheValuesGatheredSoFar()
        {
            Assert.Equal("SELECT * FROM t WHERE n = 'Oak'", new TokenRunner().Fill(DynamicQueryType.SqlQuery, "SELECT * FROM t WHERE n = '{[MPC.Name]}'", "Oak"));
        }

        [Fact]
        public void InboundQueryValuesStayInsideTheirLiterals()
        {
            // A quote in a SQL value is doubled, so O'Brien stays inside its literal.
            Assert.Equal("SELECT * FROM t WHERE n = 'O''Brien'", new TokenRunner().Fill(DynamicQueryType.SqlQuery, "SELECT * FROM t WHERE n = '{[MPC.Name]}'", "O'Brien"));
            // In FetchXML the ampersand is escaped as &amp;, keeping the attribute well-formed
            // XML.
            Assert.Equal("<condition value=\"Oak &amp; Ash\" />", new TokenRunner().Fill(DynamicQueryType.CrmFetchQuery, "<condition value=\"{[MPC.Name]}\" />", "Oak & Ash"));
        }
    }
}
