// Stand-in for the host (Autodesk.Windows): the host's user interface manager, holding its main window and ribbon, and the event raised when a ribbon element is used.
using System;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static IntPtr ApplicationWindow { get; set; } = IntPtr.Zero;

        /// <summary>Stand-in only: raises UIElementActivated as the host does when an element is clicked.</summary>
        public static void RaiseUIElementActivated(RibbonItem item) => UIElementActivated?.Invoke(null, new UIElementActivatedEventArgs(item));

        public static RibbonControl Ribbon { get; set; } = new RibbonControl();

        public static event EventHandler<UIElementActivatedEventArgs> UIElementActivated;
    }
}
