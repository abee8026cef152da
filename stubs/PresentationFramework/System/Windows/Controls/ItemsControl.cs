// Stand-in for WPF's PresentationFramework under Mono: a control that shows a list of items; it keeps the list it is given.
using System.Collections;

namespace System.Windows.Controls
{
    public class ItemsControl : Control
    {
        public IEnumerable ItemsSource { get; set; }
    }
}
