// Stand-in for WPF's PresentationFramework under Mono: a text box.
namespace System.Windows.Controls
{
    public class TextBox : Control
    {
    }
}
