// Stand-in for the host (Autodesk.Windows): the host's user interface manager, holding its main window and ribbon.
using System;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static IntPtr ApplicationWindow { get; set; } = IntPtr.Zero;

        public static RibbonControl Ribbon { get; set; } = new RibbonControl();
    }
}
