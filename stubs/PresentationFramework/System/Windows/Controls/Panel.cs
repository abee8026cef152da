// Stand-in for WPF's PresentationFramework under Mono: a panel that holds child elements; it keeps them and draws nothing.
namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public UIElementCollection Children { get; } = new UIElementCollection();
    }
}
