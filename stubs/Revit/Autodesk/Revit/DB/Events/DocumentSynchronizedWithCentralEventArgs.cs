// Stand-in for the host (Revit API): what the host hands the handlers after a synchronization with central.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentSynchronizedWithCentralEventArgs : EventArgs
    {
        public DocumentSynchronizedWithCentralEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
