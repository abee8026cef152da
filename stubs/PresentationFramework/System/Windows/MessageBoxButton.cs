// Stand-in for WPF's PresentationFramework under Mono: the buttons a message box offers.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0
    }
}
