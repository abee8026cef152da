// Stand-in for WPF's PresentationFramework under Mono: a popup over a window.
namespace System.Windows.Controls.Primitives
{
    public class Popup : FrameworkElement
    {
    }
}
