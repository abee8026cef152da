// Stand-in for WPF's PresentationCore under Mono: an element of a window, which keeps whether it takes input.
namespace System.Windows
{
    public class UIElement : Media.Visual
    {
        public bool IsEnabled { get; set; } = true;
    }
}
