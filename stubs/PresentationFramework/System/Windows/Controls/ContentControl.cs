// Stand-in for WPF's PresentationFramework under Mono: a control with one piece of content.
namespace System.Windows.Controls
{
    public class ContentControl : Control
    {
    }
}
