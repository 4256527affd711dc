using ExCSS;
using System;
using System.Drawing;
using Color = System.Drawing.Color;
using FontStyle = System.Drawing.FontStyle;
using System.Drawing.Drawing2D;

namespace GaltarelRendering.Modifier
{
    public class NText
    {
        #region "Drawstring"

        /// <summary>
        /// Still used by NRender.ErrorImg.
        /// </summary>
        [Obsolete("Replaced with DrawString2")]
        public static Bitmap DrawString(string Text,int height,int width, int FontSize = 12, string FontName = "Arial",string color = "#FFC15252",FontStyle fontStyle = FontStyle.Regular)
        {

            var bitmap = Base.CreateBitmap(Color.Transparent, height, width);

            //Checks if fontsize is 0, because since its set manually it may not be set
            if(FontSize == 0)
            {
                FontSize = 2;
            }

            //Creates a new font family by takign text 2 draws font name and font size and setting the normal style.
            using (var font = new Font(FontName, FontSize, fontStyle, GraphicsUnit.Pixel))
            using (var brush = new SolidBrush(NColor.HexToColor(color)))
            using (var image = Graphics.FromImage(bitmap))
            {
                //Creates a pen for theoratical modifications later on, this pen is used to draw a rectangle around the string object for testing.
                var pen = new Pen(Color.Black, 7);  
                
                //Creates a rectange to modify as we see fit based on the size of the string also used to apply a border to the string.
                var rectangle = new RectangleF(0, 0, width, height);
                

                //Sets the rendering hint to AntiAlias to decrease pixelation.
                image.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                //Draws the string onto the page on the active layer.
                image.DrawString(Text, font,brush, rectangle);
                //Draws the surounding rectangle for testing.
                image.DrawRectangle(pen, Rectangle.Round(rectangle));
                pen.Dispose();
            };
            return bitmap;
        }

        /// <summary>
        /// Text wraps inside the CSS width and height, and the bitmap stays that size however long
        /// the text is. The box behind the text stays transparent.
        /// </summary>
        public static Bitmap DrawString2(string Text, StyleRule style)
        {
            var bitmap = Base.CreateBitmap(Color.Transparent, NCss.IntCleaner(style.Style.Height), NCss.IntCleaner(style.Style.Width));

            // A missing or zero size gives 2px. Units are always pixels, so "16pt" means 16 pixels
            // and "1.5em" means 15.
            int FontSize = 2;
            if (NCss.IntCleaner(style.Style.FontSize) != 0)
            {
                FontSize = NCss.IntCleaner(style.Style.FontSize);
            }
            //Creates a new font family by takign text 2 draws font name and font size and setting the normal style.
            var font = new Font(style.Style.FontFamily, FontSize, FontStyle.Regular, GraphicsUnit.Pixel);

            // Only the exact strings "italic" and "bold" count; a numeric weight such as 700 stays
            // regular.
            if (style.Style.FontStyle == "italic" && style.Style.FontWeight == "bold")
            {
                font.Dispose();
                font = new Font(style.Style.FontFamily, FontSize, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Pixel);
            }else if (style.Style.FontStyle == "italic")
            {
                font.Dispose();
                font = new Font(style.Style.FontFamily, FontSize,FontStyle.Italic, GraphicsUnit.Pixel);
            }else if(style.Style.FontWeight == "bold")
            {
                font.Dispose();
                font = new Font(style.Style.FontFamily, FontSize, FontStyle.Bold, GraphicsUnit.Pixel);
            }

            

            using (font)
            using (var image = Graphics.FromImage(bitmap))
            {
                
                var rectangle = new RectangleF(0, 0, NCss.IntCleaner(style.Style.Width), NCss.IntCleaner(style.Style.Height));

                // A non-empty BackgroundImage fills the glyphs themselves with a gradient, at the
                // CSS opacity.
                if(style.Style.BackgroundImage != "")
                {
                    (string Color1, string Color2) = NColor.GetGradientColor(style.Style.BackgroundImage);
                    var brush2 = new LinearGradientBrush(rectangle, NColor.HexToColor(Color1, style.Style.Opacity.OpacityCalc()), NColor.HexToColor(Color2, style.Style.Opacity.OpacityCalc()), LinearGradientMode.Horizontal);

                    //Sets the rendering hint to AntiAlias to decrease pixelation.
                    image.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                    image.DrawString(Text, font, brush2, rectangle);
                    brush2.Dispose();
                }
                else
                {
                    // The solid text colour ignores CSS opacity and must be hex; a name such as
                    // "red" throws FormatException in HexToColor.
                    var brush = new SolidBrush(NColor.HexToColor(style.Style.Color));

                    //Sets the rendering hint to AntiAlias to decrease pixelation.
                    image.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    
                    
                    image.DrawString(Text, font, brush, rectangle);
                    brush.Dispose();
                }

                // The border is drawn last, over the text.
                if (style.Style.Border == "solid")
                {
                    using (var pen = new Pen(NColor.HexToColor(style.Style.BorderColor), NCss.IntCleaner(style.Style.BorderWidth)))
                    image.DrawRectangle(pen, Rectangle.Round(rectangle));
                }
                
            };
            return bitmap;
        }
        #endregion
    }
}
