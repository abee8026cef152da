// Stand-in for the host (Revit API): what the host hands the DocumentChanged handlers.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentChangedEventArgs : EventArgs
    {
    }
}
