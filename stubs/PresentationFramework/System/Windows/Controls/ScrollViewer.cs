// Stand-in for WPF's PresentationFramework under Mono: a scrolling area.
namespace System.Windows.Controls
{
    public class ScrollViewer : ContentControl
    {
    }
}
