// Stand-in for WPF's PresentationFramework under Mono: a list made of other lists, which the planting groups' view model keeps for its combo box; it holds nothing here.
namespace System.Windows.Data
{
    public class CompositeCollection
    {
    }
}
