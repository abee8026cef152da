// Stand-in for WPF's PresentationFramework under Mono: a drop-down list.
namespace System.Windows.Controls
{
    public class ComboBox : Primitives.Selector
    {
    }
}
