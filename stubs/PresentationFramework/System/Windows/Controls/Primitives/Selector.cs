// Stand-in for WPF's PresentationFramework under Mono: a list of items one of which is selected; it keeps the selection it is given.
namespace System.Windows.Controls.Primitives
{
    public class Selector : ItemsControl
    {
        public int SelectedIndex { get; set; } = -1;

        public object SelectedItem { get; set; }

        public event SelectionChangedEventHandler SelectionChanged;
    }
}
