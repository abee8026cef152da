// Stand-in for WPF's PresentationFramework under Mono: the icon a message box shows.
namespace System.Windows
{
    public enum MessageBoxImage
    {
        Error = 16
    }
}
