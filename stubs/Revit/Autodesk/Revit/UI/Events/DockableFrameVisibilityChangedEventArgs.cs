// Stand-in for the host (Revit API): tells that a dockable pane was shown or hidden.
using System;

namespace Autodesk.Revit.UI.Events
{
    public class DockableFrameVisibilityChangedEventArgs : EventArgs
    {
        public bool DockableFrameShown { get; set; }
    }
}
