// Stand-in for WPF's PresentationFramework under Mono: ties a window to the window of another program, which it keeps as the owner.
namespace System.Windows.Interop
{
    public sealed class WindowInteropHelper
    {
        public WindowInteropHelper(Window window)
        {
            Window = window ?? throw new ArgumentNullException(nameof(window));
        }

        public IntPtr Owner { get; set; }

        private Window Window { get; }
    }
}
