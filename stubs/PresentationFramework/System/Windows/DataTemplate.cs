// Stand-in for WPF's PresentationFramework under Mono: a template of how data is drawn, which a view model can hand its window; nothing is drawn.
namespace System.Windows
{
    public class DataTemplate
    {
    }
}
