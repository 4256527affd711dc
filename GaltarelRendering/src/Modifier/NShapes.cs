/*
 * Draws rectangle layers sized by a StyleRule's Width and Height. DrawBox fills with the single
 * Background color. DrawGradientBox fills with a left-to-right blend between the first two hex
 * colors found in Background. Both add a border when Border is solid.
 */
using ExCSS;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Drawing.Drawing2D;

namespace GaltarelRendering.Modifier
{
    public static class NShapes
    {
        public static Bitmap DrawBox(StyleRule style)
        {
            var bitmap = Base.CreateBitmap(Color.Transparent, NCss.IntCleaner(style.Style.Height), NCss.IntCleaner(style.Style.Width));

            using (var image = Graphics.FromImage(bitmap))
            {
                // HexToColor gets full opacity here, so this fill does not use the style's
                // Opacity.
                var brush = new SolidBrush(NColor.HexToColor(style.Style.Background));
                var rectangle = new Rectangle(0, 0, NCss.IntCleaner(style.Style.Width), NCss.IntCleaner(style.Style.Height));
                image.FillRectangle(brush, rectangle);
                brush.Dispose();
                if (style.Style.Border == "solid")
                {
                    // The pen is centred on the rectangle's edge, so only part of a wide border
                    // lands inside the bitmap.
                    using (var pen = new Pen(NColor.HexToColor(style.Style.BorderColor, 255), NCss.IntCleaner(style.Style.BorderWidth)))
                    image.DrawRectangle(pen, rectangle);
                }
            }
            return bitmap;
        }
        public static Bitmap DrawGradientBox(StyleRule style)
        {
            var bitmap = Base.CreateBitmap(Color.Transparent, NCss.IntCleaner(style.Style.Height), NCss.IntCleaner(style.Style.Width));

            (string Color1, string Color2) = NColor.GetGradientColor(style.Style.Background);

            using (var image = Graphics.FromImage(bitmap))
            {
                var rectangle = new Rectangle(0, 0, NCss.IntCleaner(style.Style.Width), NCss.IntCleaner(style.Style.Height));
                // Background must hold at least two hex colors or GetGradientColor throws. Both
                // ends take Opacity times 255, truncated, so 0.5 gives alpha 127.
                var brush = new LinearGradientBrush(rectangle, NColor.HexToColor(Color1, style.Style.Opacity.OpacityCalc()), NColor.HexToColor(Color2, style.Style.Opacity.OpacityCalc()), LinearGradientMode.Horizontal);

                image.FillRectangle(brush, rectangle);
                brush.Dispose();
                if (style.Style.Border == "solid")
                {
                    using (var pen = new Pen(NColor.HexToColor(style.Style.BorderColor), NCss.IntCleaner(style.Style.BorderWidth)))
                    image.DrawRectangle(pen, rectangle);
                }
            }
            return bitmap;
        }
    }
}
