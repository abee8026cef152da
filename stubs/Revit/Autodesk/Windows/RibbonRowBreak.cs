// Stand-in for the host (Autodesk.Windows): the break between two rows of a ribbon panel.
namespace Autodesk.Windows
{
    public class RibbonRowBreak : RibbonItem
    {
    }
}
