using Renlerio.MPC.Common.Compiler;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class ListColumnTests
    {
        private const string Metadata =
            "<metadata><columnSettings>" +
            "<column outputParamId='@Color' name='Color' isVisualColumn='true' isHidden='false' width='42.5' />" +
            "<column name='Size' isHidden='true' />" +
            "</columnSettings></metadata>";

        [Fact]
        public void ColumnMetadata_ReadsTheNamedColumn()
        {
            var color = ColumnMetadata.Extract(Metadata, "color");
            Assert.True(color.IsVisualColumn);
            Assert.False(color.IsHidden);
            Assert.Equal(42.5f, color.Width);
            Assert.Null(ColumnMetadata.Extract(null, "Color"));
            Assert.True(ColumnMetadata.Extract(Metadata, "Size").IsHidden);
            Assert.Equal("{\"isVisualColumn\":false,\"isHidden\":false}", Renlerio.Common.Utility.Serializer.ToJson(ColumnMetadata.Extract(Metadata, "Weight")));
        }
    }
}
