// Stand-in for the host (Revit API): the host's ribbon framework manager (its main window handle).
using System;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static IntPtr ApplicationWindow { get; set; } = IntPtr.Zero;
    }
}
