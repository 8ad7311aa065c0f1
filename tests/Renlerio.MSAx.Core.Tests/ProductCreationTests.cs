using System.Collections.Generic;
using System.Linq;
using DynamicsAx;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MSAx.Core.Entities;
using Renlerio.MSAx.Core.Sdk.Ax7;
using Xunit;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// A4: a material the configuration names is created as a product in AX 7 and released to the
    /// company with the company's default unit when AX does not have it yet; the item cache keeps
    /// a second save from creating it again.
    /// </summary>
    public class ProductCreationTests
    {
        [Fact]
        public void MissingMaterialIsCreatedAndReleased()
        {
            using (var server = new AxServer(Ax7EntityTests.csdl()))
            {
                var identifier = new AxIdentifier(MSAxVersion.Ax7, string.Empty, "127.0.0.1", server.BaseUri.Port, 8201, false, new AxCompanyIdentifier("usmf"), null);
                var context = new DynamicServiceContext(new AxWebIntegratorExtensionBase(), null, identifier, new Ax7DataBridge((AxEntityIdentifier)null));
                var item = new AxItem { AxItemType = AxItemType.Material, ItemId = "LEG-01", DisplayName = "Oak leg", SearchName = "Oak leg", ExistsCheck = true, SeriesId = "DESKS" };

                ItemHelper.VerifyItemsExist(context, new List<AxItem> { item });
                ItemHelper.VerifyItemsExist(context, new List<AxItem> { item });

                var product = server.Records("ExpEcoResProducts").Single();
                Assert.Equal(new[] { "LEG-01", "Product" }, new[] { (string)product["ProductNumber"], (string)product["ProductSubType"] });
                var released = server.Records("ExpEcoResReleasedProducts").Single();
                Assert.Equal(new[] { "LEG-01", "ea" }, new[] { (string)released["ItemNumber"], (string)released["SalesUnitSymbol"] });
            }
        }
    }
}
