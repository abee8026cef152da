// Stand-in for WPF's PresentationFramework under Mono: a window; shown as a dialog, it prints itself and closes at once, as cancelled; shown modeless, it draws nothing.
namespace System.Windows
{
    public class Window : Controls.ContentControl
    {
        public bool Activate() => true;

        public void Close()
        {
        }

        public bool? DialogResult { get; set; }

        public Media.ImageSource Icon { get; set; }

        public double Left { get; set; }

        public void Show()
        {
        }

        public bool? ShowDialog()
        {
            Console.WriteLine("Window " + GetType().FullName + " -> closed");
            return false;
        }

        public string Title { get; set; }

        public double Top { get; set; }

        public WindowStartupLocation WindowStartupLocation { get; set; }
    }
}
