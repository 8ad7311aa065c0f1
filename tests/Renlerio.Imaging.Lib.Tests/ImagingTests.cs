/*
 * Exercises the imaging library end to end. Compositions deserialized from XML markup are sent
 * back through Serialize, measured after Precompile, and rendered on a GdiDevice, whose PNG output
 * is decoded to check pixels and crop areas. The script interpreter is also run directly through
 * Scanner, Parser, Resolver and Interpreter. Most tests share the Xml composition, whose script
 * resource defines twice and whose Double resource size feeds b's {twice(size)} width binding.
 * Tests that change the thread culture or subscribe to the static Logger restore them in finally
 * blocks.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;
using Renlerio.Imaging.Lib.Model;
using Renlerio.Imaging.Lib.Scripting;
using Renlerio.Imaging.Script;
using Renlerio.Imaging.Script.Interpretation;
using Renlerio.Imaging.Script.Parsing;
using Xunit;

namespace Renlerio.Imaging.Lib.Tests
{
    public class ImagingTests
    {
        /// <summary>
        /// A vertical StackPanel with padding 5 holds two canvases. The first, a, is 40 by 20 with
        /// a 2-unit black border and radius 4. Below it sits b, whose width of 60 comes from
        /// twice(size) with size 30; it is 10 high, has a 6-unit top margin, and puts a
        /// ColorAdjustmentEffect at brightness 255 over a blue fill.
        /// </summary>
        private const string Xml =
            "<Composition>" +
            "<Composition.Resources><Double key=\"size\">30</Double>" +
            "<Script key=\"s\">fun twice(x) { return x * 2; }</Script></Composition.Resources>" +
            "<StackPanel Orientation=\"Vertical\" Padding=\"5,5,5,5\" Background=\"White\">" +
            "<Canvas Name=\"a\" Width=\"40\" Height=\"20\" Background=\"Red\" Border=\"Black\" BorderThickness=\"2\" BorderRadius=\"4\" />" +
            "<Canvas Name=\"b\" Width=\"{twice(size)}\" Height=\"10\" Background=\"#FF0000FF\" Margin=\"0,6,0,0\">" +
            "<Canvas.Effects><ColorAdjustmentEffect Brightness=\"255\" /></Canvas.Effects></Canvas>" +
            "</StackPanel></Composition>";

        [Fact]
        public void I1_LoadAndSaveKeepConvertedValues()
        {
            var composition = Composition.Deserialize(Xml);
            var a = (Canvas)composition.FindVisualByName("a");
            // BorderThickness "2" expands to the same thickness on all four sides, and
            // BorderRadius "4" to a uniform CornerRadius.
            Assert.Equal(new Spacing(2, 2, 2, 2), a.BorderThickness);
            Assert.Equal(new CornerRadius(4), a.BorderRadius);

            // Serializing and reading back must keep the converted values; b here is the reloaded
            // a, not the b canvas of the markup.
            var again = Composition.Deserialize(composition.Serialize());
            var b = (Canvas)again.FindVisualByName("a");
            Assert.Equal(a.BorderRadius, b.BorderRadius);
            // The named color Red is read back as a SolidBrush whose red channel is 255.
            Assert.Equal(255, ((Core.SolidBrush)b.Background).Color.Red);
            // The binding is written back as its markup text, not as its evaluated 60.
            Assert.Contains("{twice(size)}", again.Serialize());
        }

        [Fact]
        public void I1_AreaTextIsReadBackUnderACommaDecimalCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes 1.5 as 1,5, so area text that followed the current culture would not
            // read back the same; the round trip must hold under it.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.True(Area.TryParse(new Area(1.5, 2, 30.25, 4).ToAreaString(), out var area));
                Assert.Equal(new[] { 1.5, 2, 30.25, 4 }, new[] { area.X, area.Y, area.Width, area.Height });
            }
            finally
            {
                // CurrentCulture is per-thread state; restoring it keeps other tests on this
                // thread unaffected.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void I2_StackPanelStacksWithPaddingAndMargins()
        {
            var composition = Composition.Deserialize(Xml);
            composition.Precompile();
            var area = composition.MeasureVisual("b");
            Assert.Equal(60, area.Width); // twice(size) from the script resource
            // X is the panel's left padding.
            Assert.Equal(5, area.X);
            // Y stacks the top padding 5, a's height 20 and b's top margin 6, giving 31.
            Assert.Equal(5 + 20 + 6, area.Y);
        }

        [Fact]
        public void I2_AChildMeasuredAgainAfterItsHeightChangesHasTheNewHeight()
        {
            var composition = Composition.Deserialize(Xml);
            composition.Precompile();
            Assert.Equal(20, composition.MeasureVisual("a").Height);
            ((Canvas)composition.FindVisualByName("a")).Height = 30;
            // The second measure must reflect the new Height of 30 rather than the area computed
            // for 20.
            Assert.Equal(30, composition.MeasureVisual("a").Height);
        }

        [Fact]
        public void I3_RendersPngWithBordersAndGdiEffect()
        {
            var composition = Composition.Deserialize(Xml);
            using (var device = new GdiDevice())
            using (var stream = new MemoryStream())
            {
                composition.Render(device);
                var result = device.Save(stream, DeviceImageFormat.Png);
                // The stream is rewound so Bitmap reads the PNG from its start.
                stream.Position = 0;
                using (var bitmap = new Bitmap(stream))
                {
                    // The saved result reports the same width as the encoded image.
                    Assert.Equal(result.Width, bitmap.Width);
                    // The width of 70 is the panel's padding of 5 on each side around its widest
                    // child, b at 60.
                    Assert.Equal(70, bitmap.Width);
                    Assert.Equal(Color(255, 0, 0), bitmap.GetPixel(25, 15));   // fill of "a"
                    Assert.Equal(Color(0, 0, 0), bitmap.GetPixel(25, 6));      // its border
                    // "b" is blue; the brightness effect lifts red and green to full.
                    Assert.Equal(Color(255, 255, 255), bitmap.GetPixel(20, 36));
                }
            }
        }

        [Fact]
        public void I3_SmartCropCutsToOpaquePixels()
        {
            // The outer canvas's background has alpha 0x10, 16 of 255, far below the 0.5
            // threshold, so only the 10 by 8 green child at 20,30 should count as opaque.
            var composition = Composition.Deserialize("<Composition><Canvas Width=\"50\" Height=\"50\" Background=\"#10FFFFFF\"><Canvas Width=\"10\" Height=\"8\" Canvas.Left=\"20\" Canvas.Top=\"30\" Background=\"Green\" /></Canvas></Composition>");
            using (var device = new GdiDevice())
            using (var stream = new MemoryStream())
            {
                composition.Render(device);
                var result = device.Save(stream, DeviceImageFormat.Png, new DeviceSaveOptions { CropMode = RenderCropMode.Smart, SmartCropThreshold = 0.5 });
                // The crop origin is the child's top-left corner in pixels.
                Assert.Equal(new[] { 20, 30 }, new[] { result.X, result.Y });
                // The anti-aliased right and bottom edges may add one pixel.
                Assert.InRange(result.Width, 10, 11);
                Assert.InRange(result.Height, 8, 9);
            }
        }

        [Fact]
        public void I3_CropToElementAtTwoPixelsPerUnitHasItsPixels()
        {
            // PixelsPerUnit 2 doubles every unit, so badge at 6,134 with size 40 covers pixels
            // 12,268 to 92,348.
            var composition = Composition.Deserialize("<Composition PixelsPerUnit=\"2\"><Canvas Width=\"100\" Height=\"200\" Background=\"#FF5C3A21\">" +
                "<Canvas Name=\"badge\" Canvas.Left=\"6\" Canvas.Top=\"134\" Width=\"40\" Height=\"40\" Background=\"Green\" /></Canvas></Composition>");
            using (var device = new GdiDevice())
            using (var stream = new MemoryStream())
            {
                composition.Render(device);
                // As 001's ImagingRenderer crops to an element: its measured area, in units.
                var result = device.Save(stream, DeviceImageFormat.Png, new DeviceSaveOptions { CropArea = composition.MeasureVisual("badge") });
                // CropArea is given in units from MeasureVisual and comes back in pixels: 6*2,
                // 134*2, 40*2, 40*2.
                Assert.Equal(new[] { 12, 268, 80, 80 }, new[] { result.X, result.Y, result.Width, result.Height });
                stream.Position = 0;
                using (var bitmap = new Bitmap(stream))
                {
                    // Both corners of the 80 by 80 crop are the badge's Green, 0,128,0, with none
                    // of the brown background around it.
                    Assert.Equal(Color(0, 128, 0), bitmap.GetPixel(0, 0));
                    Assert.Equal(Color(0, 128, 0), bitmap.GetPixel(79, 79));
                }
            }
        }

        [Fact]
        public void I1_CaseBrushSurvivesSaveAndLoadAndRenders()
        {
            // A Case holding only a default CaseItem should yield that item's brush as the
            // background.
            var composition = Composition.Deserialize("<Composition><Canvas Width=\"20\" Height=\"20\"><Canvas.Background><Case>" +
                "<CaseItem IsDefault=\"True\"><SolidBrush Color=\"#FF5C3A21\" /></CaseItem></Case></Canvas.Background></Canvas></Composition>");
            // Rendering the reloaded copy checks that the Case survives serialization, not just
            // the original.
            var again = Composition.Deserialize(composition.Serialize());
            using (var device = new GdiDevice())
            using (var stream = new MemoryStream())
            {
                again.Render(device);
                device.Save(stream, DeviceImageFormat.Png);
                stream.Position = 0;
                // #FF5C3A21 is opaque 92,58,33, the colour expected at the canvas centre.
                using (var bitmap = new Bitmap(stream))
                    Assert.Equal(Color(92, 58, 33), bitmap.GetPixel(10, 10));
            }
        }

        [Fact]
        public void I4_InlineScriptsReadScriptsHostObjectsAndUserVariables()
        {
            var composition = Composition.Deserialize(Xml);
            // The user variable is defined before Precompile and, as the later TryGetResource
            // shows, is reachable like a resource.
            composition.DefineUserVariable("factor", 3.0);
            composition.Precompile();
            var a = (Canvas)composition.FindVisualByName("a");
            var b = (Canvas)composition.FindVisualByName("b");

            // Traced: twice(size) = 60, Math.Max(3, 10) = 10, String.Length gives 5 and
            // String.IndexOf gives 2, so 60 + 10 + 5 + 2 - 27 = 50.
            b.SetValue(ImagingElement.WidthProperty, new InlineScript("twice(size) + Math.Max(factor, 10) + String.Length('abcde') + String.IndexOf('abcde', 'cd') - 27"));
            // Setting an InlineScript as the value makes the property read as its evaluated
            // result.
            Assert.Equal(50.0, b.Width);

            // A script can write host properties: b.Height is set while a.Opacity is computed.
            a.SetValue(Visual.OpacityProperty, new InlineScript("(System.GetElement('b').Height = 12) / 24 + System.GetElement('a').Width * 0"));
            // The assignment evaluates to 12, so opacity is 12 / 24 = 0.5, and the zero term only
            // makes the script also read a's Width.
            Assert.Equal(0.5, a.Opacity);
            // The write to b's Height persists after the script returns.
            Assert.Equal(12.0, b.Height);

            Assert.True(composition.TryGetResource("factor", out var factor));
            Assert.Equal(3.0, factor);

            // An element and its brush that refer to each other are scanned and wrapped once each; scripts read through them.
            var c = new Canvas { Name = "c", Width = 40 };
            var brush = new Core.SolidBrush(Colors.Red);
            c.SetValue(ImagingObject.DataContextProperty, brush);
            brush.SetValue(ImagingObject.DataContextProperty, c);
            ((Panel)composition.RootVisual).Children.Add(c);
            // Precompile runs again after c is added, and the script below then finds c through
            // GetElement.
            composition.Precompile();
            a.SetValue(Visual.OpacityProperty, new InlineScript("System.GetElement('c').DataContext.DataContext.Width / 160"));
            // c's DataContext is the brush, and the brush's DataContext is c again, so the path
            // reads c.Width: 40 / 160 = 0.25.
            Assert.Equal(0.25, a.Opacity);
        }

        [Fact]
        public void I4_InterpreterClassesClosuresAndErrors()
        {
            var logs = new List<Log>();
            // LogHandler is static, so the subscription is removed in finally to keep this list
            // from collecting later tests' logs.
            Logger.LogHandler += logs.Add;
            try
            {
                var interpreter = new Interpreter();
                var printed = new List<string>();
                interpreter.PrintHandler += printed.Add;
                // Traced: Counter(1) sets n = 1 with step 2, and the first next gives 3. The loop
                // adds 0 + 1 + 2, so total is 3, and the printed next gives 5. adder(10)(3) is 13,
                // and 13 % 7 is 6. The return is 5 > 4 and not 3 == 0, which is true.
                var code = new Parser(new Scanner(
                    "class Counter { var step = 2; init(start) { this.n = start; } next() { this.n = this.n + this.step; return this.n; } }" +
                    "fun adder(a) { fun add(b) { return a + b; } return add; }" +
                    "var c = Counter(1); c.next(); var total = 0; for (var i = 0; i < 3; i = i + 1) total = total + i;" +
                    "print \"n=\" + c.next(); print adder(10)(total) % 7; return c.n > 4 && !(total == 0);").Tokens).Parse();
                // The resolver pass goes over the parsed statements before they execute, including
                // the closure add, which reads a from adder.
                new Resolver(interpreter).Resolve(code);
                Assert.Equal(true, interpreter.Execute(code));
                Assert.Equal(new[] { "n=5", "6" }, printed);

                // A syntax error yields no statements rather than an exception; the error goes to
                // Logger, as the next assertion checks.
                Assert.Empty(new Parser(new Scanner("var = 1;").Tokens).Parse());
                Assert.Contains(logs, l => l.Severity == Logger.LogSeverity.Error && l.Message.Contains("Expect variable name"));
                // An undefined name fails only when executed, as a RuntimeError.
                Assert.Throws<RuntimeError>(() => interpreter.Execute(new Parser(new Scanner("undefinedName + 1;").Tokens).Parse()));
            }
            finally
            {
                Logger.LogHandler -= logs.Add;
            }
        }

        /// <summary>
        /// FromArgb with alpha 255 gives an unnamed opaque Color, comparable with what GetPixel
        /// returns.
        /// </summary>
        private static System.Drawing.Color Color(int r, int g, int b) => System.Drawing.Color.FromArgb(255, r, g, b);
    }
}
