// Stand-in for WPF's PresentationFramework under Mono: a grouped and sorted view of a list, which the import list's view model holds; empty, so that the window's types load.
namespace System.Windows.Data
{
    public class ListCollectionView
    {
    }
}
