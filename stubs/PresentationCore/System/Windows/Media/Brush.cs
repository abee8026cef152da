// Stand-in for WPF's PresentationCore under Mono: what an area is painted with.
namespace System.Windows.Media
{
    public abstract class Brush
    {
    }
}
