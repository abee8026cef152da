// Stand-in for WPF's PresentationCore under Mono: whether an element is shown (the DWG conversion's view model keeps such states).
namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed,
    }
}
