// Stand-in for WPF's PresentationCore under Mono: the base of every WPF element that a Windows Forms host holds.
namespace System.Windows
{
    public class UIElement
    {
    }
}
