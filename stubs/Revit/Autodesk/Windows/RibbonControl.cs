// Stand-in for the host (Autodesk.Windows): the ribbon control, holding its tabs.
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.Windows
{
    public class RibbonControl
    {
        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);

        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
    }
}
