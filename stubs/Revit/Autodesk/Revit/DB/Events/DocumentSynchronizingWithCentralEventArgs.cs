// Stand-in for the host (Revit API): what the host hands the handlers before a synchronization with central.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentSynchronizingWithCentralEventArgs : EventArgs
    {
        public DocumentSynchronizingWithCentralEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
