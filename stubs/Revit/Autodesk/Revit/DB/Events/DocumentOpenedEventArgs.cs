// Stand-in for the host (Revit API): the host's event data after a document is opened.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentOpenedEventArgs : System.EventArgs
    {
        public DocumentOpenedEventArgs(Document document)
        {
            Document = document;
        }
        public Document Document { get; }
    }
}
