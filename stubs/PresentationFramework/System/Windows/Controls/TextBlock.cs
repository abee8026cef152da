// Stand-in for WPF's PresentationFramework under Mono: a block of text.
namespace System.Windows.Controls
{
    public class TextBlock : FrameworkElement
    {
    }
}
