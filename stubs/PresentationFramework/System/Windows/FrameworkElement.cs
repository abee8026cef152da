// Stand-in for WPF's PresentationFramework under Mono: an element laid out in a window.
namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
    }
}
