// Stand-in for WPF's PresentationFramework under Mono: a panel that places its children by coordinates (the topography modifier's icons); it draws nothing.
namespace System.Windows.Controls
{
    public class Canvas : Panel
    {
    }
}
