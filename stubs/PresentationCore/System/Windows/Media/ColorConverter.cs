// Stand-in for WPF's PresentationCore under Mono: reads a colour from its hex text, "#rrggbb" or "#aarrggbb".
using System.Globalization;

namespace System.Windows.Media
{
    public class ColorConverter
    {
        public static object ConvertFromString(string value)
        {
            if (value == null)
                return null;
            string hex = value.Trim().TrimStart('#');
            if (hex.Length != 6 && hex.Length != 8)
                throw new FormatException("Token is not valid.");
            uint argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture) | (hex.Length == 6 ? 0xFF000000 : 0);
            return new Color { A = (byte)(argb >> 24), R = (byte)(argb >> 16), G = (byte)(argb >> 8), B = (byte)argb };
        }
    }
}
