using System;
using System.Globalization;
using System.Text;

namespace RenviLin
{
    public static class Nstring
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// The whole number in the text, or 0 when the text is empty or not a whole number.
        /// </summary>
        public static int ToInt32(string value)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : 0;
        }

        /// <summary>
        /// Reads the number in the invariant culture, so "0.5" is a half everywhere; 0 when it is
        /// not a number.
        /// </summary>
        public static decimal ToDecimal(string value)
        {
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal result) ? result : 0;
        }

        /// <summary>
        /// "true" or "false" in any case; null for anything else.
        /// </summary>
        public static bool? ToBoolean(string value)
        {
            return bool.TryParse(value, out bool result) ? result : (bool?)null;
        }

        public static bool ToNonNullBoolean(string value)
        {
            return ToBoolean(value) ?? false;
        }

        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var builder = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                builder.Append(chars[random.Next(chars.Length)]);
            }
            return builder.ToString();
        }
    }
}
