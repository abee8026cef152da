// Stand-in for WPF's PresentationFramework under Mono: the buttons a message box offers.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4
    }
}
