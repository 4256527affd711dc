/*
 * Shared WPF brush palettes, grouped by class. Each brush is parsed once from an ARGB hex string
 * when its class initializes, and every user shares the same instance. HexToColor turns an RRGGBB
 * string into an opaque Color. It logs the error and returns red only when the string is too
 * short.
 */
using System;
using System.Windows.Media;
using RenviLin.Nlog;

namespace RenviLin
{
    public class NBrush
    {
        public static Brush VCBlue =
            (Brush)new BrushConverter().ConvertFromString("#FF5288C1");

        public static Brush VCRed =
            (Brush)new BrushConverter().ConvertFromString("#FFC15252");

        public static Brush VCGreen =
            (Brush)new BrushConverter().ConvertFromString("#FF00e486");

        /// <summary>
        /// Parsed from the same string as VCGreen, but it is a separate Brush object.
        /// </summary>
        public static Brush RayGreen =
            (Brush)new BrushConverter().ConvertFromString("#FF00e486");

        public static Brush XYellow =
            (Brush)new BrushConverter().ConvertFromString("#FFE6D04F");
        public static Color HexToColor(string hexString)
        {
            try
            {
                // Every "#" is removed, not only a leading one.
                if (hexString.IndexOf('#') != -1)
                    hexString = hexString.Replace("#", "");

                int red = 0, green = 0, blue = 0;

                // Only the first six hex digits are read. "#FF5288C1" becomes "FF5288C1", which
                // gives red FF, green 52 and blue 88, so an alpha prefix shifts the channels.
                red = Int32.Parse(hexString.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                green = Int32.Parse(hexString.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                blue = Int32.Parse(hexString.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);

                return Color.FromRgb((byte)red, (byte)green, (byte)blue);
            }
            catch (ArgumentOutOfRangeException)
            {
                Nlogging.console("Hex2Color", "Error Converting Hex To Color");
                return Colors.Red;
            }
        }
    }

    /// <summary>
    /// Blue and red brushes for valid and invalid text. InvalidText uses the same color as
    /// TelvovexBrushes.RedError.
    /// </summary>
    public class ArsenicBrushes
    {
        public static Brush ValidText =
                   (Brush)new BrushConverter().ConvertFromString("#FF7ABCE9");

        public static Brush InvalidText =
            (Brush)new BrushConverter().ConvertFromString("#FFE64F4F");
    }

    public class TelvovexBrushes
    {
        public static Brush GreenLight =
            (Brush)new BrushConverter().ConvertFromString("#FF4FE67F");

        public static Brush RedError =
            (Brush)new BrushConverter().ConvertFromString("#FFE64F4F");

        public static Brush NutralBlue =
            (Brush)new BrushConverter().ConvertFromString("#FF4FBDE6");
    }

    /// <summary>
    /// Red, white and near-black brushes, again shared static instances.
    /// </summary>
    public class GaltarelStoreBrush
    {
        public static Brush Red =
            (Brush)new BrushConverter().ConvertFromString("#FFBD2130");

        public static Brush White =
            (Brush)new BrushConverter().ConvertFromString("#FFFFFFFF");

        public static Brush Notif =
            (Brush)new BrushConverter().ConvertFromString("#FF212121");
    }
}
