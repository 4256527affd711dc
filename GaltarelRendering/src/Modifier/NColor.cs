using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using RenviLin.Nlog;
using System.Text.RegularExpressions;

namespace GaltarelRendering.Modifier
{
    public class NColor
    {
        /// <summary>
        /// Only the first six digits are read, as RR GG BB, and alpha comes from Opacity. With
        /// "#FFC15252" that gives r=255, g=193, b=82, and the last pair is ignored.
        /// </summary>
        public static Color HexToColor(string hexString, int Opacity = 255)
        {
            try
            {
                //Here we are checking for the # flag, this is an addition because HTML and Web pages use it
                //And we often borrow color mappings from it:
                if (hexString.IndexOf('#') != -1)
                {
                    hexString = hexString.Replace("#", "");
                }


                int r, g, b = 0;

                r = int.Parse(hexString.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                g = int.Parse(hexString.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                b = int.Parse(hexString.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);

                return Color.FromArgb(Opacity, r, g, b);
            }
            catch (ArgumentOutOfRangeException)
            {
                Nlogging.console("Hex2Color", "Error Converting Hex To Color");
                return Color.Red;
            }
        }
        /// <summary>
        /// Returns the first two hex colours in the order they appear; fewer than two throws. A
        /// three-digit match is returned as is, and HexToColor turns it into red.
        /// </summary>
        public static (string,string) GetGradientColor(string input)
        {
            Regex regex = new Regex("#[abcdef0-9]{3,6}", RegexOptions.IgnoreCase);

            List<string> Colors = regex.Matches(input)    // Get Match enumerable from Regex object
                                    .Cast<Match>()      // Cast them to Match type (Regex.Match type)
                                    .Select(m => m.Value)    // Get Value from the current iteration
                                    .ToList();

            return (Colors[0],Colors[1]);
        }
    }
}
