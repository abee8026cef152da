// Stand-in for WPF's PresentationFramework under Mono: an element laid out in a window; it keeps its data context and draws nothing.
namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }
    }
}
