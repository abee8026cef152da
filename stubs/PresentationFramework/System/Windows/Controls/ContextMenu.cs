// Stand-in for WPF's PresentationFramework under Mono: the drop-down menu of an element; it keeps its items (nothing opens here).
namespace System.Windows.Controls
{
    public class ContextMenu : ItemsControl
    {
    }
}
