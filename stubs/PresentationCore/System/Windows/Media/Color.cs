// Stand-in for WPF's PresentationCore under Mono: a colour of four channels (alpha, red, green, blue).
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }

        public byte B { get; set; }

        /// <summary>An opaque colour of the three channels.</summary>
        public static Color FromRgb(byte r, byte g, byte b) => new Color { A = 255, R = r, G = g, B = b };

        public byte G { get; set; }

        public byte R { get; set; }
    }
}
