// Stand-in for WPF's PresentationFramework under Mono: a window; there is no screen here, so showing or closing it draws nothing.
namespace System.Windows
{
    public class Window : FrameworkElement
    {
        public void Close()
        {
        }

        public void Show()
        {
        }
    }
}
