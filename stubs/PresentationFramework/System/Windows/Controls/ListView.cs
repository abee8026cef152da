// Stand-in for WPF's PresentationFramework under Mono: a list of rows.
namespace System.Windows.Controls
{
    public class ListView : ListBox
    {
    }
}
