// Stand-in for the host (Revit API): the host's event data before a sync with central.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSynchronizingWithCentralEventArgs : System.EventArgs
    {
        public DocumentSynchronizingWithCentralEventArgs(Document document)
        {
            Document = document;
        }
        public Document Document { get; }
    }
}
