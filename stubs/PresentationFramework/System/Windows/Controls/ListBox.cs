// Stand-in for WPF's PresentationFramework under Mono: a list of items; nothing is drawn, so there is nothing to scroll to.
namespace System.Windows.Controls
{
    public class ListBox : Primitives.Selector
    {
        public void ScrollIntoView(object item)
        {
        }
    }
}
