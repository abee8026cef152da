// Stand-in for WPF's PresentationFramework under Mono: a check box, the type only (a window's fields name it; nothing is drawn here).
namespace System.Windows.Controls
{
    public class CheckBox : FrameworkElement
    {
    }
}
