// Stand-in for WPF's PresentationCore under Mono: the named brushes (the ones the program names); each name is one brush, as WPF's are.
namespace System.Windows.Media
{
    public static class Brushes
    {
        public static SolidColorBrush Azure { get; } = new SolidColorBrush(new Color { A = 255, R = 240, G = 255, B = 255 });

        public static SolidColorBrush Black { get; } = new SolidColorBrush(Colors.Black);

        public static SolidColorBrush Coral { get; } = new SolidColorBrush(new Color { A = 255, R = 255, G = 127, B = 80 });

        public static SolidColorBrush Green { get; } = new SolidColorBrush(new Color { A = 255, R = 0, G = 128, B = 0 });

        public static SolidColorBrush PaleVioletRed { get; } = new SolidColorBrush(new Color { A = 255, R = 219, G = 112, B = 147 });

        public static SolidColorBrush Red { get; } = new SolidColorBrush(Colors.Red);

        public static SolidColorBrush White { get; } = new SolidColorBrush(new Color { A = 255, R = 255, G = 255, B = 255 });
    }
}
