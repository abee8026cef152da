// Stand-in for WPF's PresentationFramework under Mono: a tab of a tab control, the type only (a window's fields name it; nothing is drawn here).
namespace System.Windows.Controls
{
    public class TabItem : FrameworkElement
    {
    }
}
