// Stand-in for WPF's PresentationCore under Mono: the base of every WPF element (the one a Windows Forms host holds, a window's controls); it keeps whether it is enabled, its opacity and visibility; nothing is laid out, and no mouse or routed event comes (the handlers it is given are not kept).
namespace System.Windows
{
    public class UIElement : Media.Visual
    {
        public void AddHandler(RoutedEvent routedEvent, Delegate handler) { }

        public bool IsEnabled { get; set; } = true;

        public event Input.MouseEventHandler MouseEnter;

        public event Input.MouseEventHandler MouseLeave;

        public double Opacity { get; set; } = 1;

        /// <summary>Nothing is laid out or drawn here.</summary>
        public void UpdateLayout() { }

        public Visibility Visibility { get; set; }
    }
}
