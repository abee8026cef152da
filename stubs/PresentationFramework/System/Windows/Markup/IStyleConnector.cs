// Stand-in for WPF's PresentationFramework under Mono: what a window's compiled XAML implements to hook the events that its styles name (the import list's window has such styles).
namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}
