// Stand-in for the host (Revit API): the host's event data after a sync with central.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSynchronizedWithCentralEventArgs : System.EventArgs
    {
        public DocumentSynchronizedWithCentralEventArgs(Document document)
        {
            Document = document;
        }
        public Document Document { get; }
    }
}
