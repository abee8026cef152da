// Stand-in for WPF's PresentationFramework under Mono: a drawn ellipse of an icon, the type only (a control's fields name it; nothing is drawn here).
namespace System.Windows.Shapes
{
    public class Ellipse : FrameworkElement
    {
    }
}
