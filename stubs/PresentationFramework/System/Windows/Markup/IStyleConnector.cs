// Stand-in for WPF's PresentationFramework under Mono: what a window whose templates carry event handlers implements (its generated code hooks them up).
namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}
