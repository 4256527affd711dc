/*
 * Turns NML script text into layers on an NMLData. Each line is cut at '(' and the text before it
 * is the command; DRAWBOX, DRAWTXT and DRAWIMG each add one layer, and any other line is skipped.
 * The arguments are the rest of the line with ')' and '\r' removed, split on commas. The numeric
 * argument picks a stylesheet rule by index, so data.Css must be parsed before StringReader is
 * called.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO;
using GaltarelRendering.Modifier;
using ExCSS;
using System.Drawing;
using System.Security.Cryptography;
using GaltarelRendering.Nml;

namespace GaltarelRendering.Nml
{
    public class NMLPhaser
    {
        public NMLPhaser()
        {
            
        }
    }

    public class NMLPhaser2
    {

        /// <summary>
        /// With \r\n line ends each line keeps a trailing '\r', which the argument parsing strips.
        /// </summary>
        public void StringReader(string NmlText, NMLData data)
        {
            var lines = NmlText.Split('\n');

            Phaser(lines, data);
        }

        private void Phaser(string[] lines, NMLData data)
        {

            // Clearing first makes a second parse replace the layers rather than add to them.
            data.Layer.Clear();

            int number = 0;
            // First() throws on an empty stylesheet, and a first rule that is not a StyleRule
            // leaves null.
            var baserule = data.Css.StyleRules.First() as StyleRule;
            data.BaseData.BaseCss = baserule;
            for (int i = 0; i < lines.Count(); i++)
            {
                string[] line = lines[i].Split('(');
                string command = line[0];
                switch (command)
                {
                    case "DRAWBOX":
                        // Indexes count from the first rule, so DRAWBOX(0) reuses the base rule;
                        // an index past the end makes ElementAt throw ArgumentOutOfRangeException.
                        var boxArgs = line[1].Replace(")", "").Replace("\r", "").Split(',');
                        var layer1 = new Layers
                        {
                            LayerNo = number,
                            LayerType = Enums.LayerType.Shape,
                            ShapeLayer = new ShapeBox()
                            {
                                ShapeType = Enums.ShapeType.Cube,
                                CubeLayer = new CubeBox()
                                {
                                    CubeCss = data.Css.StyleRules.ElementAt(boxArgs[0].IntCleaner()) as StyleRule
                                }
                            }
                        };
                        number++;
                        data.Layer.Add(layer1);
                        break;
                    case "DRAWTXT":
                        // DRAWTXT(Hello,2) gives the text Hello with rule 2. The text must not
                        // contain a comma or '(', since both are split on.
                        var textArgs = line[1].Replace(")", "").Replace("\r", "").Split(',');
                        var layer2 = new Layers
                        {
                            LayerNo = number,
                            LayerType = Enums.LayerType.Text,
                            TextLayer = new TextBox
                            {
                                Text2Draw = textArgs[0],
                                TextCss = data.Css.StyleRules.ElementAt(textArgs[1].IntCleaner()) as StyleRule
                            }
                        };
                        number++;
                        data.Layer.Add(layer2);
                        break;
                    case "DRAWIMG":
                        // The path is only stored here; the file is opened when the renderer reads
                        // ImageLayer.img.
                        var imageArgs = line[1].Replace(")", "").Replace("\r", "").Split(',');//Replace is for methodfixing
                        var layer = new Layers
                        {
                            LayerNo = number,
                            LayerType = Enums.LayerType.Image,
                            ImageLayer = new ImageLayer
                            {
                                 ImagePath = imageArgs[0],
                                 ImageCss = data.Css.StyleRules.ElementAt(imageArgs[1].IntCleaner()) as StyleRule,
                            }

                        };

                        number++;
                        data.Layer.Add(layer);
                        break;
                }
            }
        }

        private string seed()
        {
            return File.ReadAllText(@"C:\Users\User\Desktop\Pay.css");
        }
    }
}
