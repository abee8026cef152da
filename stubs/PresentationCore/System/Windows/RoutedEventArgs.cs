// Stand-in for WPF's PresentationCore under Mono: what a routed event reports.
namespace System.Windows
{
    public class RoutedEventArgs : EventArgs
    {
    }
}
