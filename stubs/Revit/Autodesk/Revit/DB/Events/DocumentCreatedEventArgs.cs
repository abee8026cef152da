// Stand-in for the host (Revit API): tells that a document was created.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentCreatedEventArgs : EventArgs
    {
        public DocumentCreatedEventArgs(Autodesk.Revit.DB.Document document)
        {
            Document = document;
        }

        public Autodesk.Revit.DB.Document Document { get; }
    }
}
