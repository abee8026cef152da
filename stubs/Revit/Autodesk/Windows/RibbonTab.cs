// Stand-in for the host (Autodesk.Windows): a ribbon tab, holding its panels.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonTab
    {
        public string Id { get; set; }

        public bool IsVisible { get; set; } = true;

        public string Name { get; set; }

        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();

        public string Title { get; set; }
    }
}
