using System.Net;
using DynamicsAx;
using Renlerio.MPC.Common.Integration.MSAx;
using Xunit;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// A6: a sales order's configuration XML is stored in AX, read back and deleted through the
    /// configuration web service of the AX replacement.
    /// </summary>
    public class ConfigurationServiceTests
    {
        [Fact]
        public void ConfigurationXmlIsSavedLoadedAndDeleted()
        {
            const string xml = "<configuration><lineitem id=\"1\" seriesid=\"DESKS\" /></configuration>";
            using (var server = new AxConfigurationServer())
            {
                var identifier = new AxIdentifier(MSAxVersion.Ax2009, "DynamicsAx/Services", "127.0.0.1", server.BaseUri.Port, 8201, false, AxCompanyIdentifier.Unspecified, null);
                using (var proxy = new AxRenlerioConfigurationServiceProxy(identifier, new NetworkCredential("ax", "secret"), MSAxConfigurableType.SalesOrder))
                {
                    Assert.True(proxy.SaveConfigurationXml(MSAxConfigurableType.SalesOrder, "SO-001", xml));
                    Assert.Equal(xml, server.Configurations["RenlerioOrderService/" + (int)MSAxConfigurableType.SalesOrder + "/SO-001"]);
                    Assert.Equal(xml, proxy.LoadConfigurationXml(MSAxConfigurableType.SalesOrder, "SO-001"));

                    Assert.True(proxy.DeleteConfiguration(MSAxConfigurableType.SalesOrder, "SO-001"));
                    Assert.Empty(server.Configurations);
                    Assert.Null(proxy.LoadConfigurationXml(MSAxConfigurableType.SalesOrder, "SO-001"));
                }
            }
        }
    }
}
