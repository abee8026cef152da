// Stand-in for WPF's PresentationFramework under Mono: the base of the windows and controls the program names; it keeps its data context and draws nothing.
namespace System.Windows
{
    public class FrameworkElement
    {
        public object DataContext { get; set; }
    }
}
