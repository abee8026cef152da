// Stand-in for the host (Revit API): tells that a dockable pane got or lost the focus.
using System;

namespace Autodesk.Revit.UI.Events
{
    public class DockableFrameFocusChangedEventArgs : EventArgs
    {
        public bool FocusGained { get; set; }
    }
}
