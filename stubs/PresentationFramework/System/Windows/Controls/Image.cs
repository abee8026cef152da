// Stand-in for WPF's PresentationFramework under Mono: an image in a window.
namespace System.Windows.Controls
{
    public class Image : FrameworkElement
    {
    }
}
