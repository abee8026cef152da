// Stand-in for WPF's PresentationCore under Mono: a colour of four channels (alpha, red, green, blue).
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }

        public byte B { get; set; }

        public byte G { get; set; }

        public byte R { get; set; }
    }
}
