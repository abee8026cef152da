// Stand-in for WPF's PresentationFramework under Mono: a framed group of a window's elements.
namespace System.Windows.Controls
{
    public class GroupBox : ContentControl
    {
    }
}
