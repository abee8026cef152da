// Stand-in for WPF's PresentationFramework under Mono: a list of items under a header; it keeps both.
namespace System.Windows.Controls
{
    public class HeaderedItemsControl : ItemsControl
    {
        public object Header { get; set; }
    }
}
