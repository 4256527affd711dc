/*
 * Helpers that pick an image codec by format and make a single-color bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace GaltarelRendering
{
    public static class Base
    {
        public static ImageCodecInfo GetEncoder(ImageFormat format)
        {

            // Returns the first installed decoder whose FormatID equals the format's Guid, or null
            // if none matches.
            var codecs = ImageCodecInfo.GetImageDecoders();

            foreach (var codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
        public static Bitmap CreateBitmap(Color c, int Height = 512, int Width = 512){
            
            // A zero side resets both sides to 2, so a 0 by 300 request gives a 2 by 2 bitmap.
            if(Width == 0 || Height == 0){
                Height = 2;
                Width = 2;
            }

            var bitmap = new Bitmap(Width, Height);

            using (var image = Graphics.FromImage(bitmap))
            {
                image.Clear(c);
            }
            return bitmap;
        }
    }
}
