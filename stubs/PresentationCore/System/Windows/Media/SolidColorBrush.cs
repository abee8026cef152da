// Stand-in for WPF's PresentationCore under Mono: a brush of one colour, keeping the colour it is given.
namespace System.Windows.Media
{
    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }
}
