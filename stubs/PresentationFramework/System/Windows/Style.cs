// Stand-in for WPF's PresentationFramework under Mono: the style of an element, the type only (markup loads nothing, so no style is found).
namespace System.Windows
{
    public class Style
    {
    }
}
