// Stand-in for WPF's PresentationFramework under Mono: a control that shows a list of items; it keeps the list it is given, or its own items.
using System.Collections;

namespace System.Windows.Controls
{
    public class ItemsControl : Control
    {
        public ItemCollection Items { get; } = new ItemCollection();

        public IEnumerable ItemsSource { get; set; }
    }
}
