/*
 * Image-layer operations: fitting an image inside a box, scaling and cropping it by a CSS
 * transform, rotating it about its centre and fading it. DrawImage chains them for one StyleRule.
 * It applies the transform first, then rotates if the angle is non-zero, then paints onto a
 * transparent bitmap of the style's Width and Height, adds a solid border if asked, and applies
 * opacity last. Each step returns a new bitmap; Transformer disposes the scaled copy it made, and
 * DrawImage disposes its pre-opacity bitmap.
 */
using ExCSS;
using System;
using System.Drawing;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using GaltarelRendering.Nml;

namespace GaltarelRendering.Modifier
{
    public static class NImage
    {
        //The NImage class is designed to take care of all images that aren't cubes/shapes

        //It has various functions for the different ways we deal with and handle images.
        public static Image Scale(Image image, int maxWidth, int maxHeight)
        {
            // Uses the smaller ratio so both sides fit and the aspect ratio holds: 1000x500 into
            // 200x200 gives ratios 0.2 and 0.4, so the result is 200x100; ratios above 1 enlarge
            // the image.
            var ratioX = (double)maxWidth / image.Width;
            var ratioY = (double)maxHeight / image.Height;
            var ratio = Math.Min(ratioX, ratioY);


            var newWidth = (int)(image.Width * ratio);
            var newHeight = (int)(image.Height * ratio);
            Bitmap bmp;

            // Any failure, such as a side truncating to 0 so the Bitmap constructor throws,
            // returns null instead of an exception.
            try
            {
                bmp = new Bitmap(newWidth, newHeight);

                using (var g = Graphics.FromImage(bmp))
                {
                    g.DrawImage(image, 0, 0, newWidth, newHeight);
                };

                return bmp;
            }
            catch 
            {
                return null;
            }
        }

        public static Image Transformer(Image bitmap, Transform transform,int maxWidth,int maxHeight)
        {
            var newheight = bitmap.Height * transform.scaleY;
            var newWidth = bitmap.Width * transform.scaleX;

            // The box is scaled too, then the image is fitted into the scaled size: a 400x300
            // image with scale 0.5 and a 200x200 box becomes 200x150 inside a 100x100 box.
            maxHeight = (int)(maxHeight * transform.scaleY);
            maxWidth = (int)(maxWidth * transform.scaleX);
            bitmap = Scale(bitmap, (int)newWidth, (int)newheight);

           

            Bitmap result;
            //First lets make a new image that matches the target ratio.
            try
            {
                result = new Bitmap(maxWidth, maxHeight);
                //declare the rectangle for the new image
                var rect = new Rectangle(0, 0, maxWidth, maxHeight);

                using (var g = Graphics.FromImage(result))
                {
                    // Copies only the top-left, box-sized part of the scaled image; anything
                    // beyond it is cropped, and any uncovered canvas stays transparent. A null
                    // from Scale makes DrawImage throw, so the method returns null.
                    g.DrawImage(bitmap, 0, 0, rect, GraphicsUnit.Pixel);
                };
                bitmap.Dispose();

                return result;
            }
            catch
            {
               return null;
            }
        }

        public static Bitmap Rotate(Image bitmap, double angle)
        {
            var canvas = new Bitmap(bitmap.Width, bitmap.Height);
            using (var gfx = Graphics.FromImage(canvas))
            {
                // Moving the origin to the centre, rotating, then moving back turns the image
                // about its centre; the canvas keeps the source size, so rotated corners are
                // clipped.
                gfx.TranslateTransform(bitmap.Width / 2f, bitmap.Height / 2f);
                gfx.RotateTransform((float)angle);
                gfx.TranslateTransform(-bitmap.Width / 2f, -bitmap.Height / 2f);
                gfx.DrawImage(bitmap, new Point(0, 0));
            }
             return canvas;
        }
        public static Bitmap CreateImage(Color c,  int Height = 512, int Width = 512)
        {
            var bitmap = Base.CreateBitmap(c, Height, Width);
            Console.WriteLine("BASEIMG(" + Height + "," + Width + ")");
            return bitmap;
        }
        public static Bitmap DrawImage(Image img, StyleRule style)
        {
            if (style.Style.Transform != "")
            {
                var transform = NCss.Transform(style.Style.Transform);
                img = Transformer(img, transform, NCss.IntCleaner(style.Style.Width), NCss.IntCleaner(style.Style.Height));
                if (transform.rotate != 0)
                {
                    img = Rotate(img, transform.rotate);
                }
            }

            var bitmap = Base.CreateBitmap(Color.Transparent, NCss.IntCleaner(style.Style.Height), NCss.IntCleaner(style.Style.Width));
            
            using (var image = Graphics.FromImage(bitmap))
            {
                image.DrawImage(img, new Point(0, 0));

                if (style.Style.Border == "solid")
                {
                    var rectangle = new RectangleF(0, 0, NCss.IntCleaner(style.Style.Width), NCss.IntCleaner(style.Style.Height));

                    using (var pen = new Pen(NColor.HexToColor(style.Style.BorderColor),NCss.IntCleaner(style.Style.BorderWidth)))
                    image.DrawRectangle(pen, Rectangle.Round(rectangle));
                }
            }
            if(style.Style.Opacity != "")
            {
                // The using disposes the unfaded bitmap only after SetOpacity has drawn a new
                // bitmap from it.
                using (var opaque = bitmap)
                bitmap = SetOpacity(opaque, float.Parse(style.Style.Opacity));
            }
            return bitmap;
        }

        public static Bitmap SetOpacity(Bitmap input_bm, float opacity)
        {
            Bitmap output_bm = new Bitmap(input_bm.Width, input_bm.Height);
            using (Graphics gr = Graphics.FromImage(output_bm))
            {
                // First This a 5*5 matrix for the rgba table.
                ColorMatrix matrix = new ColorMatrix();
                // The default ColorMatrix is the identity; Matrix33 multiplies each pixel's alpha,
                // so 0.5 turns alpha 255 into about 128.
                matrix.Matrix33 = opacity;
                // Initialize the Image attribute and set the opacity.
                ImageAttributes attribute = new ImageAttributes();
                attribute.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                Rectangle rec = new Rectangle(0, 0, output_bm.Width, output_bm.Height);

                gr.DrawImage(input_bm, rec, 0, 0, input_bm.Width, input_bm.Height, GraphicsUnit.Pixel, attribute);
                attribute.Dispose();
            }
            return output_bm;
            
        }

        public static void DrawSvg()
        {

        }
    }
}
