// Stand-in for the host (Autodesk.Windows): a ribbon tab, knowing the ribbon it stands on.
namespace Autodesk.Windows
{
    public class RibbonTab
    {
        public RibbonTab(RibbonControl ribbonControl)
        {
            RibbonControl = ribbonControl;
        }

        public RibbonControl RibbonControl { get; }
    }
}
