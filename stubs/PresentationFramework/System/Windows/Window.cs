// Stand-in for WPF's PresentationFramework under Mono: a window, which is never shown here (Mono has no WPF to draw it).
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
