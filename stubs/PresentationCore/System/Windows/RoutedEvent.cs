// Stand-in for WPF's PresentationCore under Mono: an event that travels through the element tree, the type only (nothing is routed here).
namespace System.Windows
{
    public sealed class RoutedEvent
    {
    }
}
