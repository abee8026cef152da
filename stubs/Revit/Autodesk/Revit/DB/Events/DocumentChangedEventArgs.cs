// Stand-in for the host (Revit API): tells that a document was changed by a transaction.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentChangedEventArgs : EventArgs
    {
        public DocumentChangedEventArgs(Autodesk.Revit.DB.Document document)
        {
            Document = document;
        }

        public Autodesk.Revit.DB.Document Document { get; }
    }
}
