using System.Net;
using Renlerio.Core.Network;
using Renlerio.Core.Network.Security;
using Renlerio.RegexLib.Common.Query;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class CredentialTests
    {
        [Fact]
        public void DomainAndUserNameJoinOnlyWithADomain()
        {
            // The domain and a backslash are prefixed only when a domain is set.
            Assert.Equal(@"CORP\ann", new NetworkCredential("ann", "pw", "CORP").GetDomainAndUserName());
            Assert.Equal("ann", new NetworkCredential("ann", "pw").GetDomainAndUserName());
        }

        [Fact]
        public void TheDefaultCredentialIsTheProcessIdentity()
        {
            var credential = UserNamePasswordCredential.CreateDefault();
            Assert.True(credential.IsDefault && credential.IsValid);
            // The default wraps the very same DefaultNetworkCredentials instance, not a copy.
            Assert.Same(CredentialCache.DefaultNetworkCredentials, credential.ToNetworkCredential());
            // A null user name makes the credential invalid.
            Assert.False(new UserNamePasswordCredential(null, "pw", null).IsValid);
            Assert.Equal("CORP", new UserNamePasswordCredential(new NetworkCredential("ann", "pw", "CORP")).Domain);
        }

        [Fact]
        public void SalesforceSendsThePasswordWithItsSecurityToken()
        {
            var credential = new SalesforceUserNamePasswordCredential("app", "secret", "ann", "pw", "TOKEN");
            // The password sent is the password with the security token appended: pw + TOKEN =
            // pwTOKEN.
            Assert.Equal("pwTOKEN", credential.ToNetworkCredential().Password);
            // A null client secret makes the credential invalid.
            Assert.False(new SalesforceUserNamePasswordCredential("app", null, "ann", "pw", "TOKEN").IsValid);
        }

        [Fact]
        public void PropertyTokensInQueryTextAreFound()
        {
            // Both the {[Cat.Prop]} and {cpq:[Prop]} forms match. Without a category, CATID is
            // empty.
            var matches = new RegToken_Property().Matches("SELECT * FROM t WHERE a = {[Frame.Width]} AND b = {cpq:[Depth]}");
            Assert.Equal(2, matches.Count);
            Assert.Equal(("Frame.Width", "Frame", "Width"), (matches[0].Groups["FULLPROPID"].Value, matches[0].Groups["CATID"].Value, matches[0].Groups["PROPID"].Value));
            Assert.Equal(("", "Depth"), (matches[1].Groups["CATID"].Value, matches[1].Groups["PROPID"].Value));
        }
    }
}
