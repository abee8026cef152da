// Stand-in for WPF's PresentationCore under Mono: the base of everything drawn in a window; it draws nothing.
namespace System.Windows.Media
{
    public abstract class Visual : DependencyObject
    {
    }
}
