// Stand-in for WPF's PresentationFramework under Mono: a panel that wraps its children; it draws nothing.
namespace System.Windows.Controls
{
    public class WrapPanel : Panel
    {
    }
}
