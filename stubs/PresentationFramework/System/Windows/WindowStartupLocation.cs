// Stand-in for WPF's PresentationFramework under Mono: where a window opens.
namespace System.Windows
{
    public enum WindowStartupLocation
    {
        Manual,
        CenterScreen,
        CenterOwner
    }
}
