// Stand-in for the host (Revit API): raised when a command bound to the host's own command is executed.
using System;

namespace Autodesk.Revit.UI.Events
{
    public class ExecutedEventArgs : EventArgs
    {
    }
}
