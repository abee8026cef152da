// Stand-in for WPF's PresentationFramework under Mono: a panel that stacks its children; it draws nothing (the DWG conversion's view model keeps lists of them).
namespace System.Windows.Controls
{
    public class StackPanel : Panel
    {
    }
}
