// Stand-in for WPF's PresentationCore under Mono: the named colours (the ones the program names).
namespace System.Windows.Media
{
    public static class Colors
    {
        public static Color Black { get; } = new Color { A = 255, R = 0, G = 0, B = 0 };

        public static Color Red { get; } = new Color { A = 255, R = 255, G = 0, B = 0 };
    }
}
