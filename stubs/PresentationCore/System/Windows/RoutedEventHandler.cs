// Stand-in for WPF's PresentationCore under Mono: the handler of a routed event.
namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}
