using ExCSS;
using GaltarelRendering.Nml;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Drawing.Imaging;
using System.Text;





namespace GaltarelRendering.Modifier
{
    public static class NRender
    {
        //The NRender class is responsable for deciding how rendering should be handled.
        #region "Render"

        public static Bitmap Render(NMLData data, Bitmap BaseImage)
        {
            // The base rule's width and height bound the canvas. Layers are drawn in list order,
            // so later ones cover earlier ones.
            var MaxWidth = NCss.IntCleaner(data.BaseData.BaseCss.Style.Width);
            var MaxHeight = NCss.IntCleaner(data.BaseData.BaseCss.Style.Height);

            var Top = 0;
            var height = MaxHeight;

            ImageCodecInfo myImageCodecInfo;
            System.Drawing.Imaging.Encoder myEncoder;
            EncoderParameter myEncoderParameter;
            EncoderParameters myEncoderParameters;
            myImageCodecInfo = Base.GetEncoder(ImageFormat.Jpeg);
            myEncoder = System.Drawing.Imaging.Encoder.Quality;
            myEncoderParameters = new EncoderParameters(1);
            // The Quality parameter takes a long value, hence 100L.
            myEncoderParameter = new EncoderParameter(myEncoder, 100L);
            myEncoderParameters.Param[0] = myEncoderParameter;

            foreach (var layer in data.Layer)
            {
                Image img = null;
                float Left = 0;
                float Up = 0;
                switch (layer.LayerType)
                {
                    case Enums.LayerType.Image:
                        (img, Left, Up) = DrawImageLayer(layer.ImageLayer);
                        break;
                    case Enums.LayerType.Text:
                        (img, Left, Up) = DrawTextLayer(layer.TextLayer, MaxHeight, MaxWidth);
                        break;
                    case Enums.LayerType.Shape:
                        (img, Left, Up) = ShapeHandler(layer, MaxHeight, MaxWidth);
                        break;
                }

                if (img != null)
                {
                    using (var image = Graphics.FromImage(BaseImage)){
                        // Left and Up are the CSS left and top. The layer is drawn at its own
                        // size, not stretched to the canvas.
                        image.DrawImage(img, Left, Up, img.Width, img.Height);
                    }
                    MaxHeight = (height - img.Height);
                    Top = Top + img.Height;
                    img.Dispose();
                }
                else
                {
                    // A layer with no image replaces the canvas with the 512x512 error picture.
                    // Layers drawn before it are lost, later ones draw onto that picture, and the
                    // save still happens.
                    BaseImage = ErrorImg();
                }
            }
 
            // Always writes Export.jpg to the working directory, overwriting any earlier file.
            BaseImage.Save("Export.jpg", myImageCodecInfo, myEncoderParameters);            
            return BaseImage;
        }

        //Handles the drawing of a text layer, this is usually put over the top of the image to allow us to put text into an image as different objects.
        public static (Image image,float Left, float Up) DrawTextLayer(TextBox textlayer, int MaxHeight, int MaxWidth)
        {
            // The drawn size is written back into TextCss, so the rule keeps it for later renders.
            // A zero CSS size becomes 2 after the first render.
            var img = NText.DrawString2(textlayer.Text2Draw, textlayer.TextCss);
            textlayer.TextCss.Style.Height = img.Height.ToString();
            textlayer.TextCss.Style.Width = img.Width.ToString();
            return (img, NCss.IntCleaner(textlayer.TextCss.Style.Left), NCss.IntCleaner(textlayer.TextCss.Style.Top));
           
        }
        //Decides which shape to render if the NML file specifys to
        private static (Image,float Left,float Up) ShapeHandler(Layers layers, int MaxHeight, int MaxWidth)
        {
            // Circle and any other shape return a null image, which Render turns into the error
            // picture.
            switch(layers.ShapeLayer.ShapeType)
            {
                case Enums.ShapeType.Cube:
                    return DrawBoxLayer(layers.ShapeLayer);
                case Enums.ShapeType.Circle:
                    return (null, 0, 0);
                default:
                    return (null, 0, 0);
            }
        }
        //Handles the rendering of a cube/box layer, this is usually put underneath an image or text layer and is used to
        //Draw a box around text or an image.
        public static (Image, float Left, float Up) DrawBoxLayer(ShapeBox shapeBox)
        {
            // CreateImage also writes a BASEIMG line to the console.
            var img = NImage.CreateImage(Color.Transparent,NCss.IntCleaner(shapeBox.CubeLayer.CubeCss.Style.Height), NCss.IntCleaner(shapeBox.CubeLayer.CubeCss.Style.Width));
            img.Dispose();
            // A non-empty Background goes to DrawBox, which reads it as a single hex colour.
            if (shapeBox.CubeLayer.CubeCss.Style.Background == "")
            {
                img = NShapes.DrawGradientBox(shapeBox.CubeLayer.CubeCss);
            }
            else
            {
                img = NShapes.DrawBox(shapeBox.CubeLayer.CubeCss);
            }

            return (img, NCss.IntCleaner(shapeBox.CubeLayer.CubeCss.Style.Left), NCss.IntCleaner(shapeBox.CubeLayer.CubeCss.Style.Top));
           
        }
        //Decides how to render an Image & Returns a bitmap to then be drawn over the base image
        public static (Image, float, float) DrawImageLayer(ImageLayer img)
        {
            // ImageLayer.img opens the file at this point, once per render of the layer.
            using (var source = img.img)
            return ( NImage.DrawImage(source, img.ImageCss),NCss.IntCleaner(img.ImageCss.Style.Left), NCss.IntCleaner(img.ImageCss.Style.Top));
        }
        private static Bitmap ErrorImg()
        {
            // Draws with the obsolete DrawString, which adds a 7px black outline around the box.
            return NText.DrawString("Error",512,512,32,"Arial","#FFC15252");
        }
        #endregion
    }
}
