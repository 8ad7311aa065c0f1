/*
 * Drives ImagingRenderer and the Cpq script class on the Desk composition. A query string parsed
 * by ImagingQuery selects, sizes and crops the composition, and a Cpq resource lets bindings read
 * a configuration's selections and properties. ImagingDependencyMap relates a selection index to
 * the composition. The query helper parses the query string first, then attaches the deserialized
 * Desk to its single composition query.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;
using Renlerio.Imaging.Lib.Model;
using Renlerio.MPC.Common.Imaging;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    /// <summary> Imaging (M21): 001's ImagingRenderer and its Cpq script class rendering compositions through 010. </summary>
    public class ImagingRendererTests
    {
        /// <summary>
        /// size 30 is the default for top's {size} width; a query variable can replace it.
        /// </summary>
        const string Desk =
            "<Composition Name=\"desk\"><Composition.Resources><Double key=\"size\">30</Double></Composition.Resources>" +
            "<StackPanel Orientation=\"Vertical\" Background=\"White\">" +
            "<Canvas Name=\"top\" Width=\"{size}\" Height=\"10\" Background=\"Brown\" />" +
            "</StackPanel></Composition>";

        /// <summary>
        /// Leg's width reads the Height property of LEGS, and its height is 5 per LEGS selection.
        /// </summary>
        const string Leg = "<Canvas Name=\"leg\" Width=\"{Cpq.Get('LEGS.Height')}\" Height=\"{Cpq.GetSelectionCount('LEGS') * 5}\" Background=\"Black\" />";

        static ImagingQuery query(string queryString)
        {
            // as the Imaging handler reads a request: the URL's query, then a posted composition
            var q = new ImagingQuery(queryString);
            // Single throws unless the query string names exactly one composition.
            q.CompositionQueries.Single().Composition = Composition.Deserialize(Desk);
            return q;
        }

        [Fact]
        public void QueryVariablesSizeTheCompositionAndCropToAnElement()
        {
            // The render runs inside a site settings scope of "<cpq />", disposed after the test.
            using (SiteSettingsFile.Use("<cpq />"))
            using (var result = ImagingRenderer.Render(query("f=Json&d=Gdi&q=[n=desk,rq=[f=Png,ce=top],@size=44]"), simulate: true))
            {
                var json = new MemoryStream();
                result.WriteToStream(json);
                json.Position = 0;
                var comp = (JObject)JObject.Parse(new StreamReader(json).ReadToEnd())["compositions"].Single();
                Assert.Equal("desk", (string)comp["name"]);
                // @size=44 in the query string comes back as the size variable.
                Assert.Equal("44", (string)comp["variables"]["size"]);
                // The crop element named in the query is reported as cropId.
                Assert.Equal("top", (string)comp["contents"].Single()["cropId"]);
            }
        }

        [Fact]
        public void CpqScriptReadsTheConfigurationXml()
        {
            // Leg is placed after top in the vertical StackPanel.
            var composition = Composition.Deserialize(Desk.Replace("</StackPanel>", Leg + "</StackPanel>"));
            composition.Resources.Add(ImagingScriptClassCpq.Name, new ImagingScriptClassCpq(
                "<lineitem id=\"4\" seriesid=\"DESKS\"><category id=\"LEGS\"><option id=\"L1\"><property id=\"Height\">70</property></option><option id=\"L2\" /></category></lineitem>"));
            using (var device = new GdiDevice())
            using (var png = new MemoryStream())
            {
                composition.Render(device);
                device.Save(png, DeviceImageFormat.Png);
                png.Position = 0;
                using (var bitmap = new Bitmap(png))
                {
                    Assert.Equal(70, bitmap.Width);       // the first leg's Height property
                    Assert.Equal(10 + 2 * 5, bitmap.Height); // two legs selected
                    // At 50,15 only the leg is drawn: top spans x 0 to 30 and y 0 to 10, while the
                    // leg spans x 0 to 70 and y 10 to 20.
                    Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0, 0), bitmap.GetPixel(50, 15));
                }
            }
        }

        [Fact]
        public void ASelectionAffectsACompositionThatReadsItsIndexRelatively()
        {
            // a script's Cpq.Get('[2]') reads the third selection of the composition's own category
            var map = new ImagingDependencyMap(Composition.Deserialize(Desk));
            // Only the index 2 is given; the other arguments are null.
            map.AddDependency(null, null, 2, null);

            // A selection at index 2 affects the composition, and one at index 1 does not.
            Assert.True(map.OptionSelectionAffectsComposition("LEGS", "L1", 2));
            Assert.False(map.OptionSelectionAffectsComposition("LEGS", "L1", 1));
        }

        [Fact]
        public void RenderQueryUniqueIdIsWrittenBackToTheQueryString()
        {
            // A render query's uid is kept when the string is rebuilt.
            Assert.Equal("q=[n=desk,rq=[f=Png,uid=7]]", new ImagingQuery("q=[n=desk,rq=[f=Png,uid=7]]").ToQueryString());
        }
    }
}
