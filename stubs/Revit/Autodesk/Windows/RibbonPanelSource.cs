// Stand-in for the host (Autodesk.Windows): what a ribbon panel shows: its id, title and items.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonPanelSource
    {
        public string Id { get; set; }

        public ObservableCollection<RibbonItem> Items { get; } = new ObservableCollection<RibbonItem>();

        public string Title { get; set; }
    }
}
