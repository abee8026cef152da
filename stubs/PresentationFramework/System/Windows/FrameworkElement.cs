// Stand-in for WPF's PresentationFramework under Mono: an element laid out in a window; it keeps its data context, menu, margin, style and tag, and draws nothing; its markup loads nothing, so it finds no resource.
namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public Controls.ContextMenu ContextMenu { get; set; }

        public object DataContext { get; set; }

        public object FindResource(object resourceKey) => null;

        public Thickness Margin { get; set; }

        public Style Style { get; set; }

        public object Tag { get; set; }
    }
}
