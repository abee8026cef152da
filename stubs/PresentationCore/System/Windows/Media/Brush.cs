// Stand-in for WPF's PresentationCore under Mono: a brush; it paints nothing.
namespace System.Windows.Media
{
    public abstract class Brush
    {
    }
}
