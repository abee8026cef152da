// Stand-in for the host (Revit API): raised when the host has finished starting.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class ApplicationInitializedEventArgs : EventArgs
    {
    }
}
