// Stand-in for the host's ribbon library (AdWindows): the ribbon, with its tabs.
namespace Autodesk.Windows
{
    public class RibbonControl
    {
        public RibbonControl()
        {
            ActiveTab = new RibbonTab { RibbonControl = this };
        }

        public RibbonTab ActiveTab { get; set; }

        public double ActualHeight { get; set; } = 120;
    }
}
