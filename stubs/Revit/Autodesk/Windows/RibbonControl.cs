// Stand-in for the host (Autodesk.Windows): the host's ribbon, with its active tab and laid-out height.
namespace Autodesk.Windows
{
    public class RibbonControl
    {
        public RibbonControl()
        {
            ActiveTab = new RibbonTab(this);
        }

        public RibbonTab ActiveTab { get; set; }

        /// <summary>Height of the ribbon as laid out on the screen, in pixels.</summary>
        public double ActualHeight { get; set; } = 120;
    }
}
