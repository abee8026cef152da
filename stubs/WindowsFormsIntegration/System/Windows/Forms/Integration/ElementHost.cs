// Stand-in for WPF's WindowsFormsIntegration under Mono: a Windows Forms control that holds a WPF element (nothing is drawn).
namespace System.Windows.Forms.Integration
{
    public class ElementHost : Control
    {
        public System.Windows.UIElement Child { get; set; }
    }
}
