using System;
using System.IO;
using GaltarelRendering.Modifier;
using GaltarelRendering.Nml;

namespace NmlRender
{
    /// <summary>
    /// Draws an NML script with its CSS: NmlRender &lt;css file&gt; &lt;nml script&gt;. The first CSS
    /// rule is the canvas; Export.jpg is written to the working directory.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: NmlRender <css file> <nml script>");
                return 1;
            }

            var data = new NMLData();
            data.Css = data.Parser.Parse(File.ReadAllText(args[0]));
            new NMLPhaser2().StringReader(File.ReadAllText(args[1]), data);

            var baseStyle = data.BaseData.BaseCss.Style;
            var canvas = NImage.CreateImage(NColor.HexToColor(baseStyle.BackgroundColor, 255), NCss.IntCleaner(baseStyle.Height), NCss.IntCleaner(baseStyle.Width));
            NRender.Render(data, canvas);

            Console.WriteLine("Wrote " + Path.GetFullPath("Export.jpg"));
            return 0;
        }
    }
}
