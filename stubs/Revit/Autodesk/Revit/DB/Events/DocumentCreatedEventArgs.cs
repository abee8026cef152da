// Stand-in for the host (Revit API): the host's event data after a document is created.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentCreatedEventArgs : System.EventArgs
    {
        public DocumentCreatedEventArgs(Document document)
        {
            Document = document;
        }
        public Document Document { get; }
    }
}
