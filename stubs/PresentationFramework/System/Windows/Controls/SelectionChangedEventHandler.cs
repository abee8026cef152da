// Stand-in for WPF's PresentationFramework under Mono: the handler of a list's change of selection.
namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
