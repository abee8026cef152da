// Stand-in for WPF's PresentationFramework under Mono: the type of the snap tool's options panel host's presenter (OptionsDialogHost), which Mono resolves when the tool's application starts; nothing of it is called here.
namespace System.Windows.Controls
{
    public class ContentPresenter : FrameworkElement
    {
    }
}
