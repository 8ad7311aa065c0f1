/*
 * Checks the base-36 conversion used for client ids: numbers come out in upper case and
 * zero-padded to a fixed width, and parsing accepts either case and rejects any other character.
 */
using System;
using Renlerio.Core.Utility;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class ClientIdTests
    {
        [Fact]
        public void Base36IdsArePaddedAndReadBackInEitherCase()
        {
            Assert.Equal("000Z", 35.ToBase36(4));
            Assert.Equal("0100", 1296.ToBase36(4));
            Assert.Equal(1296, MathUtil.FromBase36("0100"));
            // 35·1296 + 35·36 + 35 = 46655, so lower-case z reads as digit 35.
            Assert.Equal(46655, MathUtil.FromBase36("zzz"));
            // Fixed width keeps string order equal to numeric order.
            Assert.True(string.CompareOrdinal(9.ToBase36(4), 10.ToBase36(4)) < 0);
        }

        [Fact]
        public void AnIdWithAForeignCharacterIsRefused()
        {
            Assert.Throws<FormatException>(() => MathUtil.FromBase36("00-1"));
        }
    }
}
