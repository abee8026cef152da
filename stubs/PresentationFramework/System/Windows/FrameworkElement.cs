// Stand-in for WPF's PresentationFramework under Mono: an element with the data its bindings read.
namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }
    }
}
