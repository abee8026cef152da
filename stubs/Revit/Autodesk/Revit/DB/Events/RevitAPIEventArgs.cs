// Stand-in for the host (Revit API): the base of the host's event arguments.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class RevitAPIEventArgs : EventArgs
    {
    }
}
