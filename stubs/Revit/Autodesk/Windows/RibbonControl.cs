// Stand-in for the host (Autodesk.Windows): the host's ribbon (a control of its main window), holding its tabs (the host's own Modify tab among
// them, under the id the callers name), with its active tab and laid-out height.
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.Windows
{
    public class RibbonControl : System.Windows.Controls.Control
    {
        public RibbonControl()
        {
            ActiveTab = new RibbonTab(this);
            Tabs.Add(new RibbonTab(this) { Id = "CustomCtrl_%CustomCtrl_%MODIFY\">TAB_Modify", Name = "Modify", Title = "Modify" });
        }

        public RibbonTab ActiveTab { get; set; }

        /// <summary>Height of the ribbon as laid out on the screen, in pixels.</summary>
        public double ActualHeight { get; set; } = 120;

        /// <summary>Stand-in only: how often the ribbon was given the keyboard focus.</summary>
        public int FocusCount { get; private set; }

        public void Focus() => FocusCount++;

        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);

        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
    }
}
