// Stand-in for WPF's PresentationFramework under Mono: a piece of text, the type only (a window's fields name it; nothing is drawn here).
namespace System.Windows.Controls
{
    public class TextBlock : FrameworkElement
    {
    }
}
