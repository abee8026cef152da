// Stand-in for WPF's PresentationFramework under Mono: a control of a window.
namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }
}
