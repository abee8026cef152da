// Stand-in for WPF's PresentationFramework under Mono: a control made of other controls (the curb ramp window's undo/redo buttons).
namespace System.Windows.Controls
{
    public class UserControl : ContentControl
    {
    }
}
