// Stand-in for WPF's PresentationCore under Mono: the base of every WPF element (the one a Windows Forms host holds, a window's controls); it keeps whether it is enabled; nothing is laid out.
namespace System.Windows
{
    public class UIElement : Media.Visual
    {
        public bool IsEnabled { get; set; } = true;

        /// <summary>Nothing is laid out or drawn here.</summary>
        public void UpdateLayout() { }
    }
}
