// Stand-in for WPF's PresentationFramework under Mono: a link in a text.
namespace System.Windows.Documents
{
    public class Hyperlink
    {
    }
}
