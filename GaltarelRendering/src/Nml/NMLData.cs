/*
 * Holds a parsed NML document: NMLPhaser2 fills it and NRender draws from it. Css must be set
 * before parsing. Its first rule becomes BaseData.BaseCss, whose Width and Height size the canvas,
 * and Layer holds the layers in script order.
 */
using ExCSS;
using System.Collections.Generic;
using System.Drawing;

namespace GaltarelRendering.Nml
{
    public class NMLData
    {
        public Stylesheet Css { get; set; }
        public BaseImg BaseData = new BaseImg();
        public List<Layers> Layer = new List<Layers>();
        public StylesheetParser Parser = new StylesheetParser(true,true,true,true,true,false);
    }
    public class Transform
    {
        /// <summary>
        /// NCss.Transform starts both scales at 1, but a Transform built directly starts them at 0.
        /// </summary>
        public double scaleX { get; set; }
        public double scaleY { get; set; }
        public double rotate { get; set; }

    }
    public class BaseImg
    {
        public StyleRule BaseCss {get;set;}
    }
    //The Layers class contains all the different layer types of the nml class
    public class Layers 
    {
        #region "Properties"
        /// <summary>
        /// Set once when the instance is made, from Nstring.RandomString(6).
        /// </summary>
        private string _Hash = RenviLin.Nstring.RandomString(6);
        public string Hash { get => _Hash; }
        public int LayerNo { get; set; }

        public string LayerName { get; set; }
        
        public Enums.LayerType LayerType { get; set; }

        /// <summary>
        /// Every layer starts with all three payloads; LayerType decides which one the renderer
        /// reads.
        /// </summary>
        public ImageLayer ImageLayer = new ImageLayer();
        public TextBox TextLayer = new TextBox();
        public ShapeBox ShapeLayer = new ShapeBox();
        #endregion
    }
    #region "Layer Types"
    public class ImageLayer
    {
        public string ImagePath { get; set; }

        /// <summary>
        /// Loads the file again on every read, giving a new Image that the caller must dispose.
        /// Image.FromFile keeps the file locked until then and throws if the file is missing.
        /// </summary>
        public Image img { get { return Image.FromFile(ImagePath); } }
        public StyleRule ImageCss { get; set; }
    }
    public class ShapeBox
    {
        public Enums.ShapeType ShapeType { get; set; }
        public CubeBox CubeLayer = new CubeBox();
    }
    public class CubeBox
    {
        public StyleRule CubeCss { get; set; }
    }
    public class TextBox
    {
        private string _Text2Draw;
        public string Text2Draw { get => _Text2Draw; set => _Text2Draw = value; }
        public int TextHeight { get; set; } = 500;
        public int TextWidth { get; set; } = 500;
        public int FontSize { get; set; } = 12;
        public string FontName { get; set; } = "Arial";
        public string HaxColor { get; set; } = "#FFC15252";
        public string Style { get; set; } = "Regular";
        public float Up { get; set; }
        public float Left { get; set; }
        public StyleRule TextCss { get; set; }
    }
    #endregion
}
