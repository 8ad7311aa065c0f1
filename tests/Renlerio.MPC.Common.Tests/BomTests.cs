/*
 * Turns one line-item XML into a bill-of-materials document and checks the resulting tree. The
 * line item's option becomes the top assembly, and each other category is placed as an assembly,
 * material or operation under the category it names, or under the top assembly if it names none.
 * Children are ordered by bomseq, and ERP properties steer naming and placement but are left out
 * of the property list.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class BomTests
    {
        /// <summary>
        /// The usage codes play these roles in this test: L becomes the top assembly, A an
        /// assembly, M a material and O an operation. The assy attribute names the parent category.
        /// </summary>
        const string LineItem = @"<lineitem id=""7"" seriesid=""DESKS"" modelid=""STANDING"" pricelistid=""1"">
  <category id=""DESK"" usage=""L""><option id=""DESK1"" rid=""R1""><description>Standing desk</description><quantity>2</quantity><property id=""Width"">160</property></option></category>
  <category id=""FRAME"" usage=""A"" assy=""DESK"" bomseq=""1""><option id=""FRAME2""><description>Frame</description><property id=""ERP_ItemNo"">FR-200</property></option></category>
  <category id=""LEGS"" usage=""M"" assy=""FRAME"" bomseq=""2""><option id=""LEG""><quantity>2</quantity></option></category>
  <category id=""TOP"" usage=""M"" bomseq=""3""><option id=""OAK""><description>Oak top</description></option></category>
  <category id=""ASSEMBLE"" usage=""O"" assy=""DESK"" bomseq=""0""><option id=""OP10""><property id=""ERP_BOMAssy"">FRAME</property></option></category>
</lineitem>";

        [Fact]
        public void LineItemBecomesAssemblyTree()
        {
            var root = XElement.Parse(Renlerio.MPC.Common.Documents.BillOfMaterials.GetXml(LineItem));
            Assert.Equal("mpcbom", root.Name.LocalName);
            // the properties the options carry, less the ERP ones
            Assert.Equal(new[] { "Width" }, root.Element("propDefn").Elements("prop").Select(p => (string)p.Attribute("id")));
            var desk = Assert.Single(root.Elements("assembly"));
            // The top assembly takes its id, rid, qty and name from the option's id, rid, quantity
            // and description.
            Assert.Equal(("DESK1", "R1", "2", "Standing desk"), ((string)desk.Attribute("id"), (string)desk.Attribute("rid"), (string)desk.Attribute("qty"), (string)desk.Attribute("name")));
            Assert.Equal("160", desk.Elements("prop").Single(p => (string)p.Attribute("id") == "Width").Attribute("val").Value);
            // components in bomseq order; TOP has no assembly category and goes under the line item
            Assert.Equal(new[] { "assembly:FR-200", "material:OAK" }, desk.Elements().Where(e => e.Name != "prop").Select(e => e.Name + ":" + (string)e.Attribute("id")));
            // The frame assembly takes its id from ERP_ItemNo, which is why it appears as FR-200.
            var frame = desk.Element("assembly");
            // ASSEMBLE names DESK as its assy, yet OP10 sits under the frame because its
            // ERP_BOMAssy property says FRAME. Its bomseq of 0 puts it before LEGS at 2.
            Assert.Equal(new[] { "operation:OP10", "material:LEG" }, frame.Elements().Where(e => e.Name != "prop").Select(e => e.Name + ":" + (string)e.Attribute("id")));
            Assert.Equal("2", frame.Element("material").Attribute("qty").Value);
        }
    }
}
