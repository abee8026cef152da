// Stand-in for the host (Autodesk.Windows): a ribbon tab, holding its panels and knowing the ribbon it stands on.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonTab
    {
        public RibbonTab()
        {
        }

        public RibbonTab(RibbonControl ribbonControl)
        {
            RibbonControl = ribbonControl;
        }

        public string Id { get; set; }

        public bool IsVisible { get; set; } = true;

        public string Name { get; set; }

        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();

        public RibbonControl RibbonControl { get; }

        public string Title { get; set; }
    }
}
