// Stand-in for the host (Revit API): tells that a document is about to be saved.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentSavingEventArgs : EventArgs
    {
        public DocumentSavingEventArgs(Autodesk.Revit.DB.Document document)
        {
            Document = document;
        }

        public Autodesk.Revit.DB.Document Document { get; }
    }
}
