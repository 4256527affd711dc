/*
 * Checks the rendering library end to end and in its parts. CSS text is parsed into an NMLData, a
 * short NML script is read into layers, and NRender.Render paints those layers over a canvas sized
 * and coloured from the .canvas rule. Pixel probes then check where each layer landed. Separate
 * tests pin the number, opacity and transform cleaners, the hex and gradient colour readers, and
 * aspect-keeping scaling.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GaltarelRendering;
using GaltarelRendering.Modifier;
using GaltarelRendering.Nml;
using Xunit;

namespace Tests
{
    public class RenderingTests
    {
        /// <summary>
        /// Five rules. The layer tests pick rules by zero-based position, so .box is 1, .logo 2,
        /// .label 3 and .turned 4, and index 5 is out of range. Colours are bare hex with no '#'.
        /// </summary>
        private const string Css =
            ".canvas { width: 200px; height: 100px; background-color: 102030; }\n" +
            ".box { width: 50px; height: 40px; left: 10px; top: 20px; background: FF0000; }\n" +
            ".logo { width: 8px; height: 8px; left: 150px; top: 60px; }\n" +
            ".label { width: 100px; height: 20px; left: 80px; top: 5px; font-family: Arial; font-size: 12px; color: FFFFFF; }\n" +
            ".turned { width: 8px; height: 8px; left: 180px; top: 10px; transform: rotate(90); }";

        /// <summary>
        /// Builds a fresh NMLData on each call so tests share no parsed state; the parsed rules are
        /// stored on the same object that the phaser and renderer later receive.
        /// </summary>
        private static NMLData Parse()
        {
            var data = new NMLData();
            data.Css = data.Parser.Parse(Css);
            return data;
        }

        /// <summary>
        /// NImage.CreateImage takes height before width, so the .canvas rule gives a 200×100 bitmap
        /// filled with 102030 at full alpha.
        /// </summary>
        private static Bitmap Canvas(NMLData data)
        {
            var style = data.BaseData.BaseCss.Style;
            return NImage.CreateImage(NColor.HexToColor(style.BackgroundColor, 255), NCss.IntCleaner(style.Height), NCss.IntCleaner(style.Width));
        }

        /// <summary>
        /// Compares packed ARGB values because Color equality also compares names, so Color.Red
        /// would not equal Color.FromArgb(255, 0, 0).
        /// </summary>
        private static void AssertColor(Color expected, Color actual)
        {
            Assert.Equal(expected.ToArgb(), actual.ToArgb());
        }

        [Fact]
        public void Render_DrawsEachLayerWhereItsCssPutsIt()
        {
            // The same 8×8 green PNG serves both image layers; the using block disposes the bitmap
            // once it has been written.
            string logo = Path.Combine(Path.GetTempPath(), "nml-logo.png");
            using (var green = Base.CreateBitmap(Color.FromArgb(0, 255, 0), 8, 8))
            {
                green.Save(logo, ImageFormat.Png);
            }
            var script = new NML_String();
            script.DRAWBOX(1);
            script.DRAWIMG(logo, 2);
            script.DRAWTXT("Total", 3);
            script.DRAWIMG(logo, 4);
            var data = Parse();

            // Each script line becomes one layer, numbered from zero in script order whatever rule
            // index it passes.
            new NMLPhaser2().StringReader(script.String, data);
            Assert.Equal(new[] { 0, 1, 2, 3 }, data.Layer.Select(layer => layer.LayerNo));
            Bitmap result = NRender.Render(data, Canvas(data));

            Assert.Equal(new Size(200, 100), result.Size);
            AssertColor(Color.FromArgb(0x10, 0x20, 0x30), result.GetPixel(5, 5));
            // The box spans x 10..59 and y 20..59 (left 10 + width 50, top 20 + height 40), so
            // (10,20) and (59,59) are its corners and (60,60) is background again.
            AssertColor(Color.FromArgb(255, 0, 0), result.GetPixel(10, 20));
            AssertColor(Color.FromArgb(255, 0, 0), result.GetPixel(59, 59));
            AssertColor(Color.FromArgb(0x10, 0x20, 0x30), result.GetPixel(60, 60));
            // The logo spans 150..157 by 60..67, so (153,63) falls inside it.
            AssertColor(Color.FromArgb(0, 255, 0), result.GetPixel(153, 63));
            // Turned about its centre, the square still fills its box.
            AssertColor(Color.FromArgb(0, 255, 0), result.GetPixel(186, 11));
            // Render also writes Export.jpg to the working directory.
            Assert.True(File.Exists("Export.jpg"));
        }

        [Fact]
        public void Phaser_ThrowsPastTheLastRule_AndReplacesLayersOnASecondRead()
        {
            var data = Parse();
            var phaser = new NMLPhaser2();
            // DRAWBOX(5) asks for a sixth rule, but Css has only five.
            Assert.ThrowsAny<ArgumentOutOfRangeException>(() => phaser.StringReader("DRAWBOX(5)\n", data));

            phaser.StringReader("DRAWBOX(1)\nDRAWTXT(A,3)\n", data);
            // A second read discards the two layers from the first read instead of appending to
            // them, and it accepts a CRLF line ending.
            phaser.StringReader("DRAWTXT(B,3)\r\n", data);

            Assert.Single(data.Layer);
            Assert.Equal("B", data.Layer[0].TextLayer.Text2Draw);
        }

        [Fact]
        public void NCss_CleansNumbersOpacityAndTransforms()
        {
            // As these cases pin, the decimal point and the minus sign are dropped rather than
            // honoured: 12.5px gives 125, -20px gives 20 and an empty string gives 0.
            Assert.Equal(125, "12.5px".IntCleaner());
            Assert.Equal(20, "-20px".IntCleaner());
            Assert.Equal(0, "".IntCleaner());
            // Opacity is the fraction times 255, truncated: 0.5 × 255 = 127.5 gives 127.
            Assert.Equal(127, "0.5".OpacityCalc());

            // Space-separated functions fill one result, and a unit suffix inside the parentheses
            // makes the number unparsable.
            var transform = "scaleX(2) scaleY(3) rotate(45)".Transform();
            Assert.Equal(2, transform.scaleX);
            Assert.Equal(3, transform.scaleY);
            Assert.Equal(45, transform.rotate);
            Assert.Throws<FormatException>(() => "rotate(45deg)".Transform());
        }

        [Fact]
        public void NColor_ReadsRgbHex_AndTheFirstTwoGradientColours()
        {
            // An eight-digit value uses only its first six digits as RGB and takes alpha 255 by
            // default. The second argument overrides alpha, and a three-digit value yields opaque
            // red.
            AssertColor(Color.FromArgb(255, 0xFF, 0xC1, 0x52), NColor.HexToColor("#FFC15252"));
            Assert.Equal(127, NColor.HexToColor("3366CC", 127).A);
            AssertColor(Color.Red, NColor.HexToColor("#FFF"));

            // Only the first two colours of a gradient are returned; a lone colour with no
            // gradient list throws.
            Assert.Equal(("#123456", "#abcdef"), NColor.GetGradientColor("linear-gradient(#123456, #abcdef, #000000)"));
            Assert.ThrowsAny<ArgumentOutOfRangeException>(() => NColor.GetGradientColor("#123456"));
        }

        [Fact]
        public void NImage_ScaleKeepsTheAspect()
        {
            using (var wide = new Bitmap(400, 200))
            {
                // Both sides scale by the smaller ratio: min(100/400, 100/200) = 0.25, so 400×200
                // becomes 100×50. A zero target width gives null.
                Assert.Equal(new Size(100, 50), NImage.Scale(wide, 100, 100).Size);
                Assert.Null(NImage.Scale(wide, 0, 100));
            }
        }
    }
}
