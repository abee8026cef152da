// Stand-in for the host (UIFramework): the ribbon tab the host shows while a sketch is being edited (it stands on the ribbon only in sketch mode).
using Autodesk.Windows;

namespace UIFramework
{
    public class PanelBasedSketchRibbonTab : RibbonTab
    {
    }
}
