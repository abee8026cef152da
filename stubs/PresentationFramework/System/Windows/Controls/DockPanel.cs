// Stand-in for WPF's PresentationFramework under Mono: a panel that docks its children; it draws nothing.
namespace System.Windows.Controls
{
    public class DockPanel : FrameworkElement
    {
    }
}
