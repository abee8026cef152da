// Stand-in for the host (Autodesk.Windows): the host's one ribbon and the event raised when a ribbon element is used.
using System;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();

        public static event EventHandler<UIElementActivatedEventArgs> UIElementActivated;

        /// <summary>Stand-in only: raises UIElementActivated as the host does when an element is clicked.</summary>
        public static void RaiseUIElementActivated(RibbonItem item) => UIElementActivated?.Invoke(null, new UIElementActivatedEventArgs(item));
    }
}
