// Stand-in for the host (Autodesk.Windows): a separator line between ribbon items.
namespace Autodesk.Windows
{
    public class RibbonSeparator : RibbonItem
    {
    }
}
