using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common.Integration.MSAx;
using Xunit;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// A5: the sales-line write-back numbers new lines between the ones AX already has and reads
    /// a written line's key back from its self link.
    /// </summary>
    public class SalesLineNumberingTests
    {
        [Fact]
        public void NewLinesAreNumberedBesideTheirConfigurationAndKeysReadFromSelfLinks()
        {
            var lines = new List<LineNumberInfo>
            {
                new LineNumberInfo { LineNum = 1, ConfigLineNum = 1 },
                new LineNumberInfo { LineNum = 0, ConfigLineNum = 1 },
                new LineNumberInfo { LineNum = 2, ConfigLineNum = 2 },
                new LineNumberInfo { LineNum = 0, ConfigLineNum = 3 },
            };

            LineNumberBehaviorUtility.PreserveLineNumbers(lines);
            Assert.Equal(new[] { 1m, 1.01m, 2m, 3m }, lines.Select(l => l.LineNum));

            LineNumberBehaviorUtility.RewriteLineNumbers(lines);
            Assert.Equal(new[] { 1m, 2m, 3m, 4m }, lines.Select(l => l.LineNum));

            var selfLink = "http://127.0.0.1/data/SalesOrderLines(dataAreaId='usmf',InventoryLotId='000123')";
            Assert.Equal("000123", SelfLinkParser.GetNaturalKey(MSAxConfigurableType.OrderLine, selfLink));
            Assert.Null(SelfLinkParser.GetNaturalKey(MSAxConfigurableType.OrderLine, "SalesOrderLines"));
        }
    }
}
