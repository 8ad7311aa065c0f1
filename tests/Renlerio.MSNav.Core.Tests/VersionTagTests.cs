/*
 * Checks VersionTag parsing of NAV object version-list tags: a tag splits into a letter code and a
 * number, and codes match regardless of case. Tags also compare against the current product
 * version, which equals a bare 8.31 even though the tag "Exp8.31" is not valid format. A tag with
 * no digits gets an empty code.
 */
using Renlerio.MSNav.Core.ObjectVersions;
using Xunit;

namespace Renlerio.MSNav.Core.Tests
{
    public class VersionTagTests
    {
        [Fact] // V5: version tags of NAV object version lists
        public void Version_tags_parse_and_compare()
        {
            var nav = VersionTag.FromVersionTagString("NAVW114.00");
            Assert.Equal("NAVW1", nav.Code);
            Assert.Equal("14.00", nav.Number);
            var exp = VersionTag.FromVersionTagString("Exp8.20");
            Assert.True(exp.MatchesCode("EXP"));
            Assert.True(exp.LessThan(VersionTag.CurrentRenlerioVersion));
            Assert.True(VersionTag.FromExpVersionNumber("8.31").Equals(VersionTag.CurrentRenlerioVersion));
            Assert.False(VersionTag.FromVersionTagString("Exp8.31").IsValidFormat());
            Assert.Equal("", VersionTag.FromVersionTagString("CUSTOM").Code);
            Assert.Equal("NAV", VersionTag.FromVersionTagString("NAV7").Code);
        }
    }
}
