// Stand-in for WPF's PresentationFramework under Mono: a control of a window; it keeps its brushes.
namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public Media.Brush Background { get; set; }

        public Media.Brush BorderBrush { get; set; }
    }
}
