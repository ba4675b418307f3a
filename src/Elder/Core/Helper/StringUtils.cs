using System;
using System.Globalization;
using Elder.Core.Graphic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Helper
{
    /// <summary>
    /// Parsing of the "key=value" arguments and their values (numbers in the invariant culture).
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Splits "key=value" at the first '='; false when there is none.
        /// </summary>
        public static bool GetKeyValue(string text, out string key, out string value)
        {
            return GetKeyValue(text, out key, out value, '=');
        }

        /// <summary>
        /// Splits text at the first separator into a trimmed key and the value; false when there is
        /// no separator.
        /// </summary>
        public static bool GetKeyValue(string text, out string key, out string value, char separator)
        {
            int index = text == null ? -1 : text.IndexOf(separator);
            if (index < 0)
            {
                key = value = null;
                return false;
            }

            key = text.Substring(0, index).Trim();
            value = text.Substring(index + 1);
            return true;
        }

        /// <summary>
        /// "true" (any case) or "1" is true.
        /// </summary>
        public static bool ToBool(string value)
        {
            value = value.Trim();
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        public static float ToFloat(string value)
        {
            return float.Parse(value.Trim(), CultureInfo.InvariantCulture);
        }

        public static int ToInt32(string value)
        {
            return int.Parse(value.Trim(), CultureInfo.InvariantCulture);
        }

        public static TimeSpan ToTimeSpan(string value)
        {
            return TimeSpan.Parse(value.Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "r g b" or "r g b a" (0 to 255) with the given separator.
        /// </summary>
        public static Color ToColor(string value, char separator)
        {
            string[] parts = value.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            byte a = parts.Length > 3 ? byte.Parse(parts[3], CultureInfo.InvariantCulture) : (byte)255;
            return new Color(byte.Parse(parts[0], CultureInfo.InvariantCulture), byte.Parse(parts[1], CultureInfo.InvariantCulture),
                byte.Parse(parts[2], CultureInfo.InvariantCulture), a);
        }

        /// <summary>
        /// Names of TextAlignmentFlags with the given separator, combined ("Left Top").
        /// </summary>
        public static TextAlignmentFlags ToTextAlignment(string value, char separator)
        {
            TextAlignmentFlags flags = TextAlignmentFlags.None;
            foreach (string part in value.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries))
                flags |= (TextAlignmentFlags)Enum.Parse(typeof(TextAlignmentFlags), part, true);
            return flags;
        }

        /// <summary>
        /// "x y z" with the given separator.
        /// </summary>
        public static Vector3 ToVector3(string value, char separator)
        {
            string[] parts = value.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            return new Vector3(ToFloat(parts[0]), ToFloat(parts[1]), ToFloat(parts[2]));
        }
    }
}
