// Stand-in for WPF's PresentationFramework under Mono: a separating line between the entries of a menu.
namespace System.Windows.Controls
{
    public class Separator : Control
    {
    }
}
