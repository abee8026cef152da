// Stand-in for WPF's PresentationCore under Mono: what a mouse event reports.
namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
    }
}
