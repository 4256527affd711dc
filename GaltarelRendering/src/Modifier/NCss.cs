using ExCSS;
using RenviLin;
using GaltarelRendering.Nml;
using System;
using System.Text.RegularExpressions;

namespace GaltarelRendering.Modifier
{
    public static class NCss
    {
        /// <summary>
        /// Keeps every digit and joins them, so "12.5px" becomes 125 and "-20px" becomes 20.
        /// </summary>
        public static int IntCleaner(this string input)
        {
            input = Regex.Replace(input, @"[^0-9]+", string.Empty);

            return Nstring.ToInt32(input);
            
        }
        /// <summary>
        /// Maps CSS opacity from 0–1 onto alpha 0–255 with truncation: "0.5" gives 127.
        /// </summary>
        public static int OpacityCalc(this string input)
        {

            return (int)(Nstring.ToDecimal(input) * 255);
        }

        /// <summary>
        /// Splits on spaces, so there must be no spaces inside the parentheses. Values must be
        /// plain numbers: rotate(45) parses, rotate(45deg) throws FormatException. A scale factor
        /// that is not given stays 1, and a missing rotate 0. double.Parse follows the current
        /// culture.
        /// </summary>
        public static Transform Transform(this string input)
        {
            var transform = new Transform { scaleX = 1, scaleY = 1 };
            foreach(var value in input.Split(' '))
            {
                if(value.Contains("scaleX"))
                {
                    transform.scaleX = double.Parse(value.Replace("scaleX", "").Replace("(", "").Replace(")", ""));
                }else if(value.Contains("scaleY"))
                {
                    transform.scaleY = double.Parse(value.Replace("scaleY", "").Replace("(", "").Replace(")", ""));
                }else if(value.Contains("rotate"))
                {
                    transform.rotate = double.Parse(value.Replace("rotate", "").Replace("(", "").Replace(")", "").Replace(";", ""));
                }
            }
            return transform;
        }
    }
}
