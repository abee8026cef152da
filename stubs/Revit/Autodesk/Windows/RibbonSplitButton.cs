// Stand-in for the host (Autodesk.Windows): a split button, holding the buttons of its drop-down list.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonSplitButton : RibbonButton
    {
        public ObservableCollection<RibbonItem> Items { get; } = new ObservableCollection<RibbonItem>();
    }
}
