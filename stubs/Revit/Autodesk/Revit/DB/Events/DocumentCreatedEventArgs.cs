// Stand-in for the host (Revit API): what the host hands the DocumentCreated handlers.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentCreatedEventArgs : EventArgs
    {
        public DocumentCreatedEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
