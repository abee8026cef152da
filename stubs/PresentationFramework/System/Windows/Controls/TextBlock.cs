// Stand-in for WPF's PresentationFramework under Mono: a piece of text; it keeps its text (nothing is drawn here).
namespace System.Windows.Controls
{
    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }
}
