// Stand-in for WPF's PresentationCore under Mono: the handler of a mouse event.
namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
}
