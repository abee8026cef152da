// Stand-in for WPF's PresentationFramework under Mono: a button of a window.
namespace System.Windows.Controls
{
    public class Button : ContentControl
    {
    }
}
