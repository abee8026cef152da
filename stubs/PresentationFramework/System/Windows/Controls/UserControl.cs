// Stand-in for WPF's PresentationFramework under Mono: the base of the program's own controls; it draws nothing.
namespace System.Windows.Controls
{
    public class UserControl : FrameworkElement
    {
    }
}
