// Stand-in for the host (UIFramework): the host's ribbon control, the same one Autodesk.Windows.ComponentManager holds.
using Autodesk.Windows;

namespace UIFramework
{
    public static class RevitRibbonControl
    {
        public static RibbonControl RibbonControl => ComponentManager.Ribbon;
    }
}
