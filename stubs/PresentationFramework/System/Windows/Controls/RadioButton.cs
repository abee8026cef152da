// Stand-in for WPF's PresentationFramework under Mono: a radio button of a window.
namespace System.Windows.Controls
{
    public class RadioButton : ContentControl
    {
    }
}
