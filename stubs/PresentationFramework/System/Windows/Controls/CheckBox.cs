// Stand-in for WPF's PresentationFramework under Mono: a check box.
namespace System.Windows.Controls
{
    public class CheckBox : ContentControl
    {
    }
}
