// Stand-in for the host (Revit API): raised when the host is idle.
using System;

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
    }
}
