// Stand-in for WPF's PresentationFramework under Mono: a window; shown as a dialog, it prints itself and closes at once, as cancelled; shown modeless, it draws nothing.
namespace System.Windows
{
    public class Window : Controls.ContentControl
    {
        public bool Activate() => true;

        public void Close()
        {
        }

        public void Show()
        {
        }

        public bool? ShowDialog()
        {
            Console.WriteLine("Window " + GetType().FullName + " -> closed");
            return false;
        }
    }
}
