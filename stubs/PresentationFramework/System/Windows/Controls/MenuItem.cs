// Stand-in for WPF's PresentationFramework under Mono: an entry of a menu; it keeps its header (nothing is clicked here, so its click event is the type's name only).
namespace System.Windows.Controls
{
    public class MenuItem : HeaderedItemsControl
    {
        public static readonly RoutedEvent ClickEvent = null;
    }
}
