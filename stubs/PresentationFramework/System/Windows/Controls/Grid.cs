// Stand-in for WPF's PresentationFramework under Mono: a grid that lays out a window's elements (also the snap tool's options panel host's grid, which Mono resolves when the tool's application starts).
namespace System.Windows.Controls
{
    public class Grid : FrameworkElement
    {
    }
}
