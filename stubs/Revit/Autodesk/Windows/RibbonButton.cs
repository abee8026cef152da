// Stand-in for the host (Autodesk.Windows): a button on the ribbon.
namespace Autodesk.Windows
{
    public class RibbonButton : RibbonItem
    {
    }
}
