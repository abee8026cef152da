// Stand-in for the host (Autodesk.Windows): a row of items inside a ribbon panel.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonRowPanel : RibbonItem
    {
        public bool IsTopJustified { get; set; }

        public ObservableCollection<RibbonItem> Items { get; } = new ObservableCollection<RibbonItem>();
    }
}
