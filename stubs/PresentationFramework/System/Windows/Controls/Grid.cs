// Stand-in for WPF's PresentationFramework under Mono: a grid that lays out a window's elements.
namespace System.Windows.Controls
{
    public class Grid : FrameworkElement
    {
    }
}
